// Stand-in for UnityEngine.UI widgets (and CanvasGroup, RectOffset, TextAnchor): they hold state; events fire.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        float fill = 1f;
        public bool fillCenter { get; set; } = true;
        // Sizes the RectTransform to the sprite's pixel size.
        public void SetNativeSize() { if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f),
            pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f),
            disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f)
        };
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        // interactable, and no CanvasGroup above (up to one ignoring parent groups) forbids it.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    // A click (as the host delivers it) invokes onClick when the button is active and interactable.
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// eventData is ignored, so any pointer button counts; Unity's Button reacts only to the
        /// left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        // Setting a different value fires onValueChanged, as in Unity.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && group != null) group.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }
        public ToggleGroup group;
        // In a group that allows no switch-off, a click on the toggle that is on leaves it on.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Reacts to any pointer button here, while Unity's Toggle reacts only to the left
            // button.
            if (IsActive() && IsInteractable() && !(isOn && group != null && !group.allowSwitchOff)) isOn = !isOn;
        }
    }

    // The scene's groups of exclusive toggles (difficulty, tabs): turning one on turns the others off.
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal void TurnOthersOff(Toggle on)
        {
            // Finds every Toggle that names this group, inactive ones included, while Unity's
            // group acts only on the toggles registered with it, which unregister when they are
            // disabled.
            foreach (var t in FindObjectsOfType<Toggle>(true))
                if (t != on && t.group == this) t.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        [SerializeField] string m_Text = "";
        // Setting a different text fires onValueChanged; the host fires onEndEdit when editing ends.
        public string text
        {
            get => m_Text;
            set { value ??= ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    /// <summary>
    /// Holds settings only: nothing here places or sizes children, while Unity's layout groups do
    /// so on each layout rebuild.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    /// <summary>
    /// Stores settings only and scales nothing, unlike Unity's CanvasScaler.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
    }
}
