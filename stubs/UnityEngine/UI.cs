// Stand-in for Unity's uGUI 4.6 components in UnityEngine.UI (engine not available here).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;
        [SerializeField] Material m_Material;
        public Color color { get; set; } = Color.white;
        public virtual Material material
        {
            get { return m_Material ?? defaultMaterial ?? (defaultMaterial = new Material { name = "Default UI Material" }); }
            set { m_Material = value; }
        }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        float fill = 1f;
        public float preferredWidth { get { return sprite != null ? sprite.rect.width : 0f; } }
        public float preferredHeight { get { return sprite != null ? sprite.rect.height : 0f; } }
        public override void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public override void SetNativeSize()
        {
            if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public class Text : MaskableGraphic
    {
        string value = "";
        public string text { get { return value; } set { this.value = value ?? ""; } }
        public int fontSize { get; set; } = 14;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable { get; set; } = true;
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    /// <summary>
    /// Nothing invokes onClick here, since this Button handles no click or submit events; Unity's
    /// Button invokes it when clicked, so in this stub the listeners run only when code calls
    /// onClick.Invoke().
    /// </summary>
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class InputField : Selectable
    {
        string value = "";
        public Text textComponent;   // shows the typed text, as in Unity
        public string text { get { return value; } set { this.value = value ?? ""; if (textComponent != null) textComponent.text = this.value; } }
    }

    public class Slider : Selectable
    {
        float current;
        /// <summary>
        /// Changing minValue or maxValue here leaves the stored value as it is, while Unity's
        /// Slider clamps its value again into the new range.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public float value
        {
            get { return current; }
            set { current = Math.Max(minValue, Math.Min(maxValue, value)); }
        }
    }

    public class ScrollRect : UIBehaviour, IPointerDownHandler, IDragHandler
    {
        Vector2 pressAt, contentAt;
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public RectTransform content;
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public Vector2 velocity { get; set; }
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;

        // A drag moves the content with the pointer along the scrolling axes.
        public void OnPointerDown(PointerEventData eventData)
        {
            pressAt = eventData.position;
            if (content != null) contentAt = content.anchoredPosition;
        }
        /// <summary>
        /// Unlike Unity's ScrollRect, the drag ignores movementType, inertia and the content
        /// bounds, and never updates velocity or the normalized positions, which stay plain stored
        /// values.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            Vector2 moved = eventData.position - pressAt;
            content.anchoredPosition = new Vector2(contentAt.x + (horizontal ? moved.x : 0f), contentAt.y + (vertical ? moved.y : 0f));
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public float fallbackScreenDPI { get; set; } = 96f;
        public float defaultSpriteDPI { get; set; } = 96f;
    }

    public class Mask : UIBehaviour { }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public int constraintCount { get; set; } = 2;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
