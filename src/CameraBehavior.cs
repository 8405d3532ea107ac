using System;
using System.Collections.Generic;
using System.Linq;
using EZCameraShake;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary> Pixel Perfect production CameraBehavior </summary>
public class CameraBehavior : MonoBehaviour
{
    [SerializeField] private Camera cameraComponent;
    [SerializeField] private BlurOptimized blurComponent;
    [SerializeField] private Grayscale grayscale;
    [SerializeField] private Twirl twirl;
    [SerializeField] private VignetteAndChromaticAberration vignette;
    [SerializeField] private Transform movingHolderTransform;
    [SerializeField] private CircleAnimation circleAnimation;

    [SerializeField] private float moveSpeed = 800f; // manual movement speed
    private Vector3 boundsDelta = new Vector3(250f, 150f); // moveable bounds offset value
    private const float SCROLL_MODIFIER = 500f; // zoom sensitivity

    /// <summary> Minimum bound value </summary>
    private Vector3 minBound;

    /// <summary> Maximum bound value </summary>
    private Vector3 maxBound;

    #region Pixel perfect variables

    /// <summary> Number of pixels that correspond to one unit in the world along the X axis </summary>
    public const int PIXELS_PER_UNIT = 1;

    /// <summary> All available camera sizes </summary>
    private List<float> cameraSizes = new List<float>(); // all camera sizes

    /// <summary> Zoom value </summary>
    private int zoomValue = 1; // zoom value

    private bool isLocked; // false when camera is under control of movements

    // smooth zoom
    private bool isZooming; // true when zooming

    #endregion

    // smooth zoom
    private float zoomTime; // duration for zoom

    private float startZoom; // start zoom size
    private float targetZoom; // target zoom size
    private float zoomLerpValue; // 0-1 lerp value
    private Action zoomCallback; // callback after zoom

    // camera shake variables
    public float shakeMagnitude;

    public float shakeRoughness;
    public float shakeFadeInTime;
    public float shakeFadeOutTime;
    public Vector3 shakePositionInfluence;
    public Vector3 shakeRotationInfluence;

    private bool isTwirl; // true when twirling
    private float twirlMaxDuration; // max duration of twirl effect
    private float twirlDuration; // twirl effect duration left

    public const float DEFAULT_VIGNETTE_VALUE = 0.1f; // default value of vignette effect
    private bool isVignette; // true when creating vignette effect
    private float vignetteMaxDuration; // max effect duration
    private float vignetteDuration; // duration left
    private float vignetteWaitDuration; // full image duration

    private bool unlockMovement;

    private int previousZoomIndex; // zoom before battle

    private bool autoMove; // true when main menu auto move mode enabled
    private float moveTime; // main menu variable
    private float totalMoveTime; // main menu variable
    private const float MOVE_SPEED = 10f; // speed for main menu auto move
    private Vector3 moveFrom, moveTo; // 2 selected random option for auto move

    #region Zoom variables

    // portrait
    private const float MAX_ZOOM_PORTRAIT = 180f; // max zoom out
    private const float MIN_ZOOM_PORTRAIT = 700f; // max zoom in (min zoom actually)
    private const float BATTLE_ZOOM_PORTRAIT = 120f; // battle zoom

    // landscape
    private const float MAX_ZOOM_LANDSCAPE = 85f; // max zoom out
    private const float MIN_ZOOM_LANDSCAPE = 700f; // max zoom in (min zoom actually)
    private const float BATTLE_ZOOM_LANDSCAPE = 70f; // battle zoom

    // desktop
    private const float MAX_ZOOM_DESKTOP = 120f; // max zoom out
    private const float MIN_ZOOM_DESKTOP = 700f; // max zoom in (min zoom actually)
    private const float BATTLE_ZOOM_DESKTOP = 70f; // battle zoom

    #endregion

    private float battleCameraSize; // correct zoom for current window
    private float calculatedScreenHeight; // screen height of current camera size calculation

    // initial inputController values setup
    private void Start()
    {
        InputController.Instance.RegisterOnDragAction(Drag);
        InputController.Instance.RegisterOnZoomAction(OnZoom, FinishZoom);
    }

    // main loop
    private void Update()
    {
        // manual movement
        if (!isTwirl && !isVignette && !isLocked)
        {
            movingHolderTransform.Translate(new Vector3(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"))
                .normalized * moveSpeed * Time.deltaTime);
            // The camera holder is clamped to the explored cells' bounds plus one cell of slack,
            // 250 by 150. z stays at -10 so the camera remains in front of the 2D scene.
            movingHolderTransform.position = new Vector3(
                Mathf.Clamp(movingHolderTransform.position.x, minBound.x - boundsDelta.x, maxBound.x + boundsDelta.x),
                Mathf.Clamp(movingHolderTransform.position.y, minBound.y - boundsDelta.y, maxBound.y + boundsDelta.y),
                -10);
        }

        // smooth zoom
        if (isZooming)
        {
            // zoomTime must not be zero: the division would give infinity, which lerps straight to
            // the target in one frame.
            zoomLerpValue += Time.deltaTime / zoomTime;
            cameraComponent.orthographicSize = Mathf.Lerp(startZoom, targetZoom, zoomLerpValue);
            // Exact float compare works because Mathf.Lerp clamps its t to 1 and then returns
            // targetZoom exactly, so the zoom always ends and the callback runs once.
            if (cameraComponent.orthographicSize == targetZoom)
            {
                isZooming = false;
                if (zoomCallback != null)
                {
                    zoomCallback();
                }
            }
        }

        // main menu autoMove
        if (autoMove)
        {
            moveTime += Time.deltaTime / 30f;
            var nextPosition =
                Mathf.PingPong(moveTime, totalMoveTime) / totalMoveTime * (moveTo - moveFrom) + moveFrom;
            movingHolderTransform.position = nextPosition;
        }

        // twirl effect in battle
        if (isTwirl)
        {
            // The angle rises to 360 at the halfway point and falls back to 0 by the end, e.g.
            // duration 1 gives 180 after 0.25 s.
            twirl.angle = Mathf.PingPong(720f * (twirlMaxDuration - twirlDuration) / twirlMaxDuration, 360f);
            twirlDuration -= Time.deltaTime;
            if (twirlDuration <= 0f)
            {
                isTwirl = false;
                twirl.angle = 0f;
            }
        }

        // chromatic aberration effect in battle on hit
        if (isVignette)
        {
            // At the halfway point the intensity is held at 1 until waitDuration runs out, then
            // the ping-pong carries on and brings it back down.
            if (vignetteDuration <= vignetteMaxDuration / 2f && vignetteWaitDuration > 0f)
            {
                vignetteWaitDuration -= Time.deltaTime;
                vignette.intensity = 1;
            }
            else
            {
                // This goes from 0.1 up to 1.0 at the midpoint and back down to 0.1 as the
                // remaining duration falls to zero.
                vignette.intensity =
                    DEFAULT_VIGNETTE_VALUE +
                    Mathf.PingPong(1.8f * (vignetteMaxDuration - vignetteDuration) / vignetteMaxDuration, 0.9f);
                vignetteDuration -= Time.deltaTime;
                if (vignetteDuration <= 0f)
                {
                    isVignette = false;
                    vignette.intensity = DEFAULT_VIGNETTE_VALUE;
                }
            }
        }
    }


    public void ToggleGrayscale(bool active)
    {
        grayscale.enabled = active;
    }

    public void TwirlAnimation(float duration = 1f) // twirl effect setup method
    {
        twirlMaxDuration = duration;
        twirlDuration = duration;
        isTwirl = true;
    }

    public void VignetteAnimation(float duration = 1f, float waitDuration = 0f) // vignette effect setup method
    {
        // turn off screen for battle start
        bool wasUIEnabled = UIManager.Instance.IsUIEnabled;
        UIManager.Instance.ToggleUI(false);
        vignetteWaitDuration = waitDuration;
        vignetteMaxDuration = duration;
        vignetteDuration = duration;
        isVignette = true;
        // The UI is restored after the full effect time, which is the pulse plus the hold, and
        // only to the state it had before, so a hidden UI stays hidden.
        GameManager.Instance.DelayFunction(() => { UIManager.Instance.ToggleUI(wasUIEnabled); },
            duration + waitDuration);
    }

    public void SoftShake()
    {
        var shake = new CameraShakeInstance(7f, 3f, 0.3f, 0.7f);
        shake.PositionInfluence = new Vector3(1f, 0.8f, 0.0f);
        shake.RotationInfluence = new Vector3(0f, 0f, 0.1f);
        CameraShaker.Instance.Shake(shake);
    }

    public void HardShake()
    {
        var shake = new CameraShakeInstance(12f, 5f, 0.5f, 1f);
        shake.PositionInfluence = new Vector3(1f, 0.8f, 0.0f);
        shake.RotationInfluence = new Vector3(0f, 0f, 0.1f);
        CameraShaker.Instance.Shake(shake);
    }

    public void ToggleBlur(bool value)
    {
        blurComponent.enabled = value && UIManager.Instance.CurrentScreenBlurred;
    }

    /// <summary>
    /// Move camera when dragging
    /// </summary>
    /// <param name="deltaPosition">Delta between current touch position and position in last frame</param>
    private void Drag(Vector3 deltaPosition)
    {
        // Dragging subtracts the delta so that the map follows the finger.
        if (UIManager.Instance.CurrentScreen != ScreenType.GameLevel || isLocked) return;
        movingHolderTransform.position -= deltaPosition;
        movingHolderTransform.position = new Vector3(
            Mathf.Clamp(movingHolderTransform.position.x, minBound.x - boundsDelta.x, maxBound.x + boundsDelta.x),
            Mathf.Clamp(movingHolderTransform.position.y, minBound.y - boundsDelta.y, maxBound.y + boundsDelta.y),
            -10);
    }

    public void FocusOn(Cell cell, bool softMove = false) // move the camera focus to a selected cell
    {
        if (softMove) // for focus on player after battle
        {
            iTween.MoveTo(movingHolderTransform.gameObject,
                iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "x", cell.x * LevelGenerator.ROOM_STEP_X, "y", cell.y * LevelGenerator.ROOM_STEP_Y, "speed", 300f));
            return;
        }

        movingHolderTransform.position = new Vector2(cell.x * LevelGenerator.ROOM_STEP_X, cell.y * LevelGenerator.ROOM_STEP_Y);
    }

    public void StopMove()
    {
        iTween.Stop(movingHolderTransform.gameObject);
    }

    #region MoveTo

    public void MoveTo(Cell cell, iTween.EaseType easeType, float speed, float maxTime,
        Action callback, bool lockMovement, bool unlockMovement)
    {
        this.unlockMovement = unlockMovement;
        if (lockMovement)
        {
            GameManager.Instance.ActivePlayer.lockMovement = true;
            isLocked = true;
        }

        var position = new Vector3(cell.x * LevelGenerator.ROOM_STEP_X, cell.y * LevelGenerator.ROOM_STEP_Y, transform.position.z);

        // If moving at the given speed would take longer than maxTime, the move is driven by time
        // instead, so long moves are capped at maxTime.
        if (Mathf.Abs((transform.position - position).magnitude / speed) > maxTime)
        {
            iTween.MoveTo(movingHolderTransform.gameObject,
                iTween.Hash("easetype", easeType, "position", position, "time", maxTime, "oncomplete",
                    "OnMoveCallback", "oncompleteparams", callback == null ? (Action) (() => { }) : callback,
                    "oncompletetarget", gameObject));
        }
        else
        {
            iTween.MoveTo(movingHolderTransform.gameObject,
                iTween.Hash("easetype", easeType, "position", position, "speed", speed, "oncomplete",
                    "OnMoveCallback", "oncompleteparams", callback == null ? (Action) (() => { }) : callback,
                    "oncompletetarget", gameObject));
        }
    }

    private void OnMoveCallback(Action callback)
    {
        if (callback != null)
        {
            callback();
        }

        // The unlock flag is kept in a field, so a later MoveTo call replaces it before an earlier
        // move finishes.
        if (unlockMovement)
        {
            GameManager.Instance.ActivePlayer.lockMovement = false;
            isLocked = false;
        }
    }

    public void FocusOn(Cell cell, iTween.EaseType easeType, float speed)
    {
        iTween.MoveTo(movingHolderTransform.gameObject,
            iTween.Hash("easetype", easeType, "x", cell.x * LevelGenerator.ROOM_STEP_X, "y", cell.y * LevelGenerator.ROOM_STEP_Y, "speed", speed));
    }

    #endregion

    #region Battle zooms

    public void BattleLock(Cell cell, Action callback = null, bool softMove = false)
    {
        // The zoom index is saved before the battle zoom so that BattleUnlock can restore it.
        // isLocked is set after the zoom call, which uses ignoreLock, so the zoom still applies.
        previousZoomIndex = zoomValue;
        FocusOn(cell, softMove);
        SetBattleZoom(true, 0.7f, callback);
        isLocked = true;
    }

    public void BattleUnlock()
    {
        Unlock();
        // This passes through SetZoom without ignoreLock, so it relies on Unlock having run first.
        SetZoomIndex(previousZoomIndex, true, 0.7f);
    }

    public void Lock()
    {
        isLocked = true;
    }

    public void Unlock()
    {
        isLocked = false;
    }

    #endregion

    #region AutoMove

    public void AutoMove(Cell fromCell, Cell toCell, bool randomizeStart = true)
    {
        totalMoveTime =
            new Vector2((toCell - fromCell).x, (toCell - fromCell).y).magnitude / MOVE_SPEED;
        moveTime = randomizeStart == true ? UnityEngine.Random.Range(0f, totalMoveTime) : 0f;
        autoMove = true;
        moveFrom = new Vector3(fromCell.x * LevelGenerator.ROOM_STEP_X, fromCell.y * LevelGenerator.ROOM_STEP_Y);
        moveTo = new Vector3(toCell.x * LevelGenerator.ROOM_STEP_X, toCell.y * LevelGenerator.ROOM_STEP_Y);
    }

    public void StopAutoMove()
    {
        autoMove = false;
    }

    #endregion

    #region Bounds methods

    public void ResetBounds()
    {
        // The bounds start inverted so that the first AddBound sets both min and max. Panning
        // before any AddBound clamps between reversed limits.
        minBound = new Vector3(int.MaxValue, int.MaxValue);
        maxBound = new Vector3(int.MinValue, int.MinValue);
    }

    public void ExpandBounds(int x, int y)
    {
        Vector3 expand = new Vector3(x * LevelGenerator.ROOM_STEP_X, y * LevelGenerator.ROOM_STEP_Y, 0f);
        // This shifts the whole box by the given number of cells; it does not grow it.
        minBound += expand;
        maxBound += expand;
    }

    public void AddBound(Cell newCell)
    {
        Vector2 pos = new Vector2(newCell.x * LevelGenerator.ROOM_STEP_X, newCell.y * LevelGenerator.ROOM_STEP_Y);

        if (pos.x > maxBound.x)
            maxBound = new Vector3(pos.x, maxBound.y);

        if (pos.y > maxBound.y)
            maxBound = new Vector3(maxBound.x, pos.y);

        if (pos.x < minBound.x)
            minBound = new Vector3(pos.x, minBound.y);

        if (pos.y < minBound.y)
            minBound = new Vector3(minBound.x, pos.y);
    }

    #endregion

    #region Pixel perfect methods

    // mouse ScrollWheel action setter
    private void OnZoom(float deltaZoom)
    {
        // Wheel and pinch input is ignored while a soft zoom is running, so steps don't pile up.
        if (isLocked || isZooming) return;
        if (deltaZoom > 0f)
        {
            ZoomIn();
        }
        else
        {
            ZoomOut();
        }
    }

    private void ZoomIn() // increase zoom value by 1 and apply it
    {
        CalculateCameraSizes();
        SetZoomIndex(Mathf.Clamp(zoomValue + 1, 0, ZoomLevelsNum - 1));
    }

    private void ZoomOut() // decrease zoom value by 1 and apply it
    {
        CalculateCameraSizes();
        SetZoomIndex(Mathf.Clamp(zoomValue - 1, 0, ZoomLevelsNum - 1));
    }

    /// <summary>
    /// Turn Perfect Pixel mode on and set appropriate zoom level 
    /// </summary>
    private void FinishZoom()
    {
        // When a pinch ends, the free size snaps to the nearest pixel-perfect size.
        CalculateCameraSizes();
        SetZoomIndex(Utility.FindClosestNumberIndexInList(cameraSizes, cameraComponent.orthographicSize), true, 0.2f);
    }

    /// <summary>
    /// Apply zoom by provided size level 
    /// </summary>
    /// <param name="size">Appropriate size value from cameraSizes list</param>
    /// <param name="softZoom">Soft zoom instead of instant zoom</param>
    /// <param name="ignoreLock">True when zooming done programmatically and isLocked doesn't require to be turned off</param>
    /// <param name="zoomTime">Zoom duration</param>
    /// <param name="callback">Action when zoom is done</param>
    // called from outside
    public void SetZoomSize(float size, bool softZoom = false, bool ignoreLock = false, float zoomTime = 0.7f,
        Action callback = null)
    {
        CalculateCameraSizes();
        SetZoomIndex(Utility.FindClosestNumberIndexInList(cameraSizes, size), softZoom, zoomTime, callback, ignoreLock);
    }

    public void SetNormalZoom(bool softZoom = false, float zoomTime = 0.7f,
        Action callback = null)
    {
        CalculateCameraSizes();
        SetZoomIndex(Utility.FindClosestNumberIndexInList(cameraSizes, 240f), softZoom, zoomTime, callback);
    }

    public void SetFarZoom(bool softZoom = false, float zoomTime = 0.7f,
        Action callback = null)
    {
        CalculateCameraSizes();
        SetZoomIndex(Utility.FindClosestNumberIndexInList(cameraSizes, 320f), softZoom, zoomTime, callback);
    }

    public void SetBattleZoom(bool softZoom = false, float zoomTime = 0.7f, Action callback = null)
    {
        CalculateCameraSizes();
        SetZoom(battleCameraSize, softZoom, zoomTime, callback, true);
    }

    /// <summary>
    /// Apply zoom by provided size index
    /// </summary>
    /// <param name="zoomIndex">Appropriate size index from cameraSizes list</param>
    /// <param name="softZoom">Soft zoom instead of instant zoom</param>
    /// <param name="zoomTime">Zoom duration</param>
    /// <param name="callback">Action when zoom is done</param>
    private void SetZoomIndex(int zoomIndex, bool softZoom = false, float zoomTime = 0.7f,
        Action callback = null, bool ignoreLock = false)
    {
        zoomValue = zoomIndex;
        CalculateCameraSizes();
        SetZoom(cameraSizes[zoomIndex], softZoom, zoomTime, callback, ignoreLock);
    }

    public void ToggleCircleAnimation(bool isOn)
    {
        circleAnimation.enabled = isOn;
    }

    /// <summary>
    /// Apply zoom if not under control of other method
    /// </summary>
    /// <param name="cameraSize">Camera size to zoom</param>
    /// <param name="softZoom">Soft zoom instead of instant zoom</param>
    /// <param name="zoomTime">Zoom duration</param>
    /// <param name="callback">Action when zoom is done</param>
    /// <param name="ignoreLock">True when zooming done programmatically and isLocked doesn't require to be turned off</param>
    private void SetZoom(float cameraSize, bool softZoom = false, float zoomTime = 0.7f,
        Action callback = null, bool ignoreLock = false)
    {
        // While locked, the zoom is skipped, but the callback still fires so callers waiting on it
        // carry on.
        if (isLocked && !ignoreLock)
        {
            if (callback != null)
            {
                callback();
            }

            return;
        }

        this.zoomTime = zoomTime;
        if (!softZoom)
        {
            cameraComponent.orthographicSize = cameraSize;
            if (callback != null)
            {
                callback();
            }
        }
        else
        {
            zoomCallback = callback;
            targetZoom = cameraSize;
            startZoom = cameraComponent.orthographicSize;
            zoomLerpValue = 0f;
            isZooming = true;
        }
    }

    private int ZoomLevelsNum => cameraSizes.Count; // used for zoom in/out clamp

    /// <summary>
    /// Calculate suitable camera sizes for a pure pixel and default sizes to apply (called from instance too)
    /// </summary>
    private void CalculateCameraSizes()
    {
        // Sizes depend only on Screen.height, so they are rebuilt only when the height changes.
        // The starting value 0 forces the first build.
        if (Screen.height == calculatedScreenHeight) // get saved camera sizes
        {
            return;
        }

        calculatedScreenHeight = Screen.height;
        cameraSizes.Clear();
        int step = 0; // counter
        float size;
        do
        {
            step++;
            // Integer division: Screen.height and step * 2 are both ints, so each size is a whole
            // number, e.g. height 1080 gives 540, 270, 180, 135, 108, ... Sizes come out in
            // falling order, so index 0 is the widest view and higher indices zoom in.
            size = Screen.height / (step * 2);
            // Only sizes between MaxZoom (120) and MinZoom (700) are kept; with height 1080 that
            // leaves 540, 270, 180 and 135. If no size falls in range the list stays empty and
            // indexing it will throw.
            if (size <= MinZoom && size >= MaxZoom) // apply only zoom levels in MinZoom and MaxZoom range
            {
                cameraSizes.Add(size);
            }
        } while (size >= MaxZoom);
        // save camera sizes

        // calculating battle camera zoom by calculating zoom values based on half of the screen without optimizing it
        step = 0;
        // Keeps the smallest whole-division size that is still at least BattleZoom (70); with
        // height 1080 that is 77, because the next one, 67, is below 70.
        while (true)
        {
            step++;
            size = Screen.height / (step * 2);
            if (size - BattleZoom < 0)
            {
                break;
            }

            battleCameraSize = size;
        }
    }

    #endregion

    private float MaxZoom => MAX_ZOOM_DESKTOP;

    private float MinZoom => MIN_ZOOM_DESKTOP;

    private float BattleZoom => BATTLE_ZOOM_DESKTOP;
}
