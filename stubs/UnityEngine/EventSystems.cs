// Stand-in for UnityEngine.EventSystems: EventSystem (selection, input module per frame), EventTrigger, click handlers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    // The host delivers a click by calling OnPointerClick on each of these on the clicked object.
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; internal set; }
        [field: NonSerialized] public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        // What the host said for this frame (Input.SetPointerOverUI).
        public bool IsPointerOverGameObject() => Input.pointerOverUI;

        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }

        // As in Unity, the current EventSystem lets its first active input module process each frame.
        void Update()
        {
            if (current != this) return;
            foreach (var m in GetComponents<BaseInputModule>())
                if (m.isActiveAndEnabled) { m.Process(); break; }
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public abstract void Process();
    }

    public abstract class PointerInputModule : BaseInputModule { }

    // Pointer and keyboard handling is the host's part; Process does nothing here.
    public class StandaloneInputModule : PointerInputModule
    {
        public override void Process() { }
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new();
        public List<Entry> triggers { get => m_Delegates; set => m_Delegates = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            foreach (var e in m_Delegates.ToArray())
                if (e.eventID == EventTriggerType.PointerClick) e.callback.Invoke(eventData);
        }
    }
}
