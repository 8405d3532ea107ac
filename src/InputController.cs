/*
 * Turns mouse presses, releases, movement, scroll wheel and zoom keys into callbacks that other
 * objects register, once per frame in Update. A press raycasts for a 2D collider and sends it
 * OnClick. Off UI, a press also starts a drag, and the drag's world-space movement is fed to the
 * drag callbacks every frame until release. On release, the one-shot click registrations choose
 * between "stayed" and "moved" by comparing the release position with where they were registered,
 * and are then discarded. CustomInputModule clears UI selection each frame except for text fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

internal class CustomInputModule : StandaloneInputModule
{
    public override void Process()
    {
        // Clearing the selected object before base processing means only InputField selections
        // survive from frame to frame.
        if (eventSystem != null && eventSystem.currentSelectedGameObject != null
                && eventSystem.currentSelectedGameObject.GetComponent<InputField>() == null)
            eventSystem.SetSelectedGameObject(null);

        base.Process();
    }
}

public class InputController : MonoBehaviour
{
    private class ClickAction
    {
        public Vector3 clickPosition;
        public Action onPointerStayedCallback, onPointerMovedCallback;

        public ClickAction(Vector3 clickPosition, Action onPointerStayedCallback, Action onPointerMovedCallback)
        {
            this.clickPosition = clickPosition;
            this.onPointerStayedCallback = onPointerStayedCallback;
            this.onPointerMovedCallback = onPointerMovedCallback;
        }
    }

    private class DragAction
    {
        public Action<Vector3> onDragCallback, onDragExitCallback;

        public DragAction(Action<Vector3> onDragCallback, Action<Vector3> onDragExitCallback)
        {
            this.onDragCallback = onDragCallback;
            this.onDragExitCallback = onDragExitCallback;
        }
    }

    private class ZoomAction
    {
        public Action<float> onZoomCallback;
        public Action onZoomExitCallback;

        public ZoomAction(Action<float> onZoomCallback, Action onZoomExitCallback)
        {
            this.onZoomCallback = onZoomCallback;
            this.onZoomExitCallback = onZoomExitCallback;
        }
    }
    
    private static InputController instance;
    public static InputController Instance
    {
        get
        {
            // Looked up in the scene on first use; it stays null if no InputController exists.
            if (instance == null)
                instance = FindObjectOfType<InputController>();
            return instance;
        }
    }

    /// <summary>
    /// One-shot entries, consumed and cleared on the next button release.
    /// </summary>
    List<ClickAction> clickActions = new List<ClickAction>();
    List<DragAction> dragActions = new List<DragAction>();
    List<ZoomAction> zoomActions = new List<ZoomAction>();

    bool isDragging, isZooming;
    float previousZoomValue;
    Vector3 dragMousePosition;
    /// <summary>
    /// Squared pixel distance, compared against sqrMagnitude so no square root is needed.
    /// </summary>
    int allowedTouchOffset;
    
    private void Start()
    {
        // Example: dpi 320 gives 32 px, squared to 1024; with dpi 0 on a 1920x1080 screen,
        // (1080+1920)/100 gives 30, squared to 900.
        allowedTouchOffset = (int)((Screen.dpi == 0 ? (Screen.height + Screen.width) / 100f : (Screen.dpi / 10f)));
        allowedTouchOffset *= allowedTouchOffset;
    }
    
    void Update()
    {
        // Start drag
        if (Input.GetMouseButtonDown(0))
		{
			// Click fx
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition),
				Vector2.zero);

			// The zero-direction ray above tests only the point under the cursor; any collider hit
			// there is sent OnClick.
			if (hit.transform != null)
				hit.transform.gameObject.SendMessage("OnClick");

			// Drag
			if (!isDragging && !UIManager.IsPointerOverUI)
            {
                dragMousePosition = UIManager.MouseToWorldPosition;
                isDragging = true;
            }
        }

        // Zoom input is ignored over UI and on the battle screen; the zoom keys give fixed steps
        // of 1.
        if (!UIManager.IsPointerOverUI && UIManager.Instance.CurrentScreen != ScreenType.Battle)
        {
            // Zoom (mouse scroll)
            if (Input.mouseScrollDelta.y != 0)
                foreach (ZoomAction action in zoomActions)
                    action.onZoomCallback(Input.mouseScrollDelta.y);

            // Zoom out by one step (key press)
            if (Input.GetButtonDown("Zoom out"))
                foreach (ZoomAction action in zoomActions)
                    action.onZoomCallback(-1f);

            // Zoom in by one step (key press)
            if (Input.GetButtonDown("Zoom in"))
                foreach (ZoomAction action in zoomActions)
                    action.onZoomCallback(1f);
        }
        
        // Click/Drag end
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 mousePosition = Input.mousePosition;
            
            if (isDragging)
            {
                // Cleared before the drag block below runs, so no drag delta is sent on the
                // release frame.
                isDragging = false;

                // Drag exit callback
                foreach (DragAction action in dragActions)
                {
                    if (action.onDragExitCallback != null)
                        action.onDragExitCallback(UIManager.MouseToWorldPosition);
                }
            }
            
            // Distance is measured in screen space; if the pointer stayed but has no stayed
            // callback, the moved callback runs instead.
            foreach (ClickAction action in clickActions)
            {
                // On touch stayed
                if ((action.clickPosition - mousePosition).sqrMagnitude < allowedTouchOffset && action.onPointerStayedCallback != null)
                    action.onPointerStayedCallback();
                // On touch moved
                else if (action.onPointerMovedCallback != null)
                    action.onPointerMovedCallback();
            }

            clickActions.Clear();
        }
        
        // Drag
        if (isDragging)
        {
            // The delta is the world-space movement since the previous frame; onDragCallback is
            // called without a null check, so it must be supplied.
            foreach (DragAction action in dragActions)
                action.onDragCallback(UIManager.MouseToWorldPosition - dragMousePosition);
            dragMousePosition = UIManager.MouseToWorldPosition;
        }
    }
    
    public void RegisterOnClickAction(Action onPointerStayedCallback, Action onPointerMovedCallback = null)
    {
        // Records the screen position at this moment, so registering during a press (for example
        // from OnClick) measures movement from the press point.
        if (!UIManager.IsPointerOverUI)
            clickActions.Add(new ClickAction(Input.mousePosition, onPointerStayedCallback, onPointerMovedCallback));
    }
    
    public void RegisterOnDragAction(Action<Vector3> onDragCallback, Action<Vector3> onDragExitCallback = null)
    {
        dragActions.Add(new DragAction(onDragCallback, onDragExitCallback));
    }
    
    public void RegisterOnZoomAction(Action<float> onZoomCallback, Action onZoomExitCallback = null)
    {
        zoomActions.Add(new ZoomAction(onZoomCallback, onZoomExitCallback));
    }
}
