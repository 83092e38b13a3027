// Stand-in for UnityEngine.UI, which is not available here: UI components are plain data holders whose events fire
// as a tap/drag would when invoked (Button.onClick, Toggle.isOn, Slider.value...); no layout or rendering happens.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position, normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0, uv1, uv2, uv3;
        public static UIVertex simpleVert => new UIVertex { color = new Color32(255, 255, 255, 255), normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1) };
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public int currentVertCount => verts.Count;
        public int currentIndexCount => indices.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
        public void AddTriangle(int a, int b, int c) { indices.Add(a); indices.Add(b); indices.Add(c); }
        public void AddUIVertexQuad(UIVertex[] quad)
        {
            int s = verts.Count;
            foreach (var v in quad) verts.Add(v);
            AddTriangle(s, s + 1, s + 2); AddTriangle(s + 2, s + 3, s);
        }
        public void PopulateUIVertex(ref UIVertex v, int i) => v = verts[i];
        public void SetUIVertex(UIVertex v, int i) => verts[i] = v;
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); foreach (var i in indices) stream.Add(verts[i]); }
        public void Dispose() { }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        public bool raycastTarget = true;
        public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { get => m_Material ?? defaultMaterial; set => m_Material = value; }
        public virtual Material materialForRendering => material;
        public virtual Material defaultMaterial => defaultGraphicMaterial ??= new Material((Shader)null) { name = "Default UI Material" };
        static Material defaultGraphicMaterial;
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        /// <summary>
        /// Always -1 here; in Unity this is the graphic's draw order on its canvas, and it is -1
        /// only until the canvas has processed it.
        /// </summary>
        public int depth => -1;
        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); SetLayoutDirty(); }
        public virtual void SetVerticesDirty()
        {
            if (!isActiveAndEnabled) return;
            // The mesh is built at once and thrown away, and only while the component is active
            // and enabled; Unity queues the graphic for a rebuild at the next canvas update
            // instead.
            using (var vh = new VertexHelper()) OnPopulateMesh(vh);
        }
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
        /// <summary>
        /// Changes color.a at once and ignores the duration; Unity tweens the CanvasRenderer's
        /// alpha over the duration and leaves color unchanged. CrossFadeColor below differs from
        /// Unity in the same way.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
        public virtual void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) => color = useAlpha ? target : new Color(target.r, target.g, target.b, color.a);
        /// <summary>
        /// The screen point and camera are ignored; Unity also consults ICanvasRaycastFilter
        /// components on the object and its parents, such as masks.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled && raycastTarget;
        protected override void OnEnable() { SetAllDirty(); }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
        public virtual void RecalculateClipping() { }
        public virtual void RecalculateMasking() { }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        [SerializeField] Sprite m_Sprite;
        public Sprite overrideSprite;
        public Type type;
        public FillMethod fillMethod = FillMethod.Radial360;
        public int fillOrigin;
        public bool fillClockwise = true, preserveAspect, fillCenter = true;
        float fill = 1f;
        public float alphaHitTestMinimumThreshold;
        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; SetAllDirty(); } }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        public override Texture mainTexture => (overrideSprite ?? m_Sprite)?.texture;
        public override void SetNativeSize() { var s = overrideSprite ?? m_Sprite; if (s != null) rectTransform.sizeDelta = s.rect.size; }
        public float preferredWidth => (overrideSprite ?? m_Sprite)?.rect.width ?? 0;
        public float preferredHeight => (overrideSprite ?? m_Sprite)?.rect.height ?? 0;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
        public Texture texture { get => m_Texture; set { m_Texture = value; SetAllDirty(); } }
        public override Texture mainTexture => m_Texture;
        public override void SetNativeSize() { if (m_Texture != null) rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height); }
    }

    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool supportRichText = true, resizeTextForBestFit, alignByGeometry;
        public int resizeTextMinSize = 10, resizeTextMaxSize = 40;
        public float lineSpacing = 1;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public virtual string text { get => m_Text; set { if (m_Text != value) { m_Text = value ?? ""; SetVerticesDirty(); } } }
        // Rough metrics: each character is fontSize*0.6 wide, lines wrap at the rect width.
        public float preferredWidth { get { float w = 0; foreach (var l in (m_Text ?? "").Split('\n')) w = Math.Max(w, l.Length * fontSize * 0.6f); return w; } }
        public float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width, cw = fontSize * 0.6f; int lines = 0;
                foreach (var l in (m_Text ?? "").Split('\n')) lines += width > cw && horizontalOverflow == HorizontalWrapMode.Wrap ? Math.Max(1, (int)Math.Ceiling(l.Length * cw / width)) : 1;
                return lines * fontSize * lineSpacing * 1.15f;
            }
        }
        public Vector2 GetPreferredSize() => new Vector2(preferredWidth, preferredHeight);
    }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, selectedColor = Color.white, disabledColor = Color.gray, colorMultiplier = 1, fadeDuration = 0.1f };
    }
    [Serializable] public class SpriteState { public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite; }
    [Serializable] public struct Navigation { public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 } public Mode mode; public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic }; }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public Transition transition = Transition.ColorTint;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public SpriteState spriteState = new SpriteState();
        public Navigation navigation = Navigation.defaultNavigation;
        protected bool isPointerInside, isPointerDown;
        /// <summary>
        /// Setting false here neither clears the EventSystem selection nor updates the transition;
        /// Unity does both when the value changes.
        /// </summary>
        public virtual bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public Animator animator => GetComponent<Animator>();
        public override bool IsActive() => base.IsActive();
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent) { var g = t.GetComponent<CanvasGroup>(); if (g != null && g.enabled && !g.interactable) return false; if (g != null && g.ignoreParentGroups) break; }
            return true;
        }
        protected override void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
        /// <summary>
        /// Any pointer button sets the flag and nothing else happens; Unity reacts only to the left
        /// button, selects the object and updates the transition.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) => isPointerDown = true;
        public virtual void OnPointerUp(PointerEventData eventData) => isPointerDown = false;
        public virtual void OnPointerEnter(PointerEventData eventData) => isPointerInside = true;
        public virtual void OnPointerExit(PointerEventData eventData) => isPointerInside = false;
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        /// <summary>
        /// There is no check for a null EventSystem.current; Unity returns without selecting when
        /// there is none.
        /// </summary>
        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        /// <summary>
        /// A click with any pointer button fires onClick here; Unity invokes it only for the left
        /// button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public enum ToggleTransition { None, Fade }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public Graphic graphic;
        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group { get => m_Group; set { m_Group?.Unregister(this); m_Group = value; value?.Register(this); if (m_IsOn) value?.NotifyOn(this); } }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.ActiveCount() <= 1 && m_Group.Contains(this)) return;
            m_IsOn = value;
            if (value) m_Group?.NotifyOn(this);
            // toggleTransition is ignored and the alpha changes at once; Unity fades the graphic
            // when the transition is Fade.
            if (graphic != null) graphic.canvasRenderer.SetAlpha(value ? 1 : 0);
            if (notify) onValueChanged.Invoke(value);
        }
        protected override void OnEnable() { m_Group?.Register(this); }
        /// <summary>
        /// As with Button, every pointer button toggles here; Unity reacts to the left button only.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }
    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff;
        internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void Unregister(Toggle t) => toggles.Remove(t);
        internal bool Contains(Toggle t) => toggles.Contains(t);
        internal int ActiveCount() => toggles.FindAll(t => t.isOn).Count;
        internal void NotifyOn(Toggle on) { foreach (var t in toggles.ToArray()) if (t != on && t.isOn) { allowSwitchOffTemp = true; t.isOn = false; allowSwitchOffTemp = false; } }
        bool allowSwitchOffTemp;
        public bool AnyTogglesOn() => toggles.Exists(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => toggles.FindAll(t => t.isOn);
        public void SetAllTogglesOff() { bool a = allowSwitchOff; allowSwitchOff = true; foreach (var t in toggles.ToArray()) t.isOn = false; allowSwitchOff = a; }
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        [SerializeField] bool m_WholeNumbers;
        public RectTransform fillRect, handleRect;
        public Direction direction;
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
        public float normalizedValue { get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        public void SetValueWithoutNotify(float v) => Set(v, false);
        void Set(float v, bool notify)
        {
            v = Mathf.Clamp(v, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
        /// <summary>
        /// Empty here, so dragging never moves the value; Unity maps the pointer position along the
        /// slider to value.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
    }

    public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float m_Value, m_Size = 0.2f;
        public RectTransform handleRect;
        public Direction direction;
        public int numberOfSteps;
        public ScrollEvent onValueChanged = new ScrollEvent();
        /// <summary>
        /// numberOfSteps is ignored; Unity's value getter snaps to that many steps when the count
        /// is above 1.
        /// </summary>
        public float value { get => m_Value; set { var v = Mathf.Clamp01(value); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); } }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public void SetValueWithoutNotify(float v) => m_Value = Mathf.Clamp01(v);
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable] public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string text) { this.text = text; } public OptionData(Sprite image) { this.image = image; } public OptionData(string text, Sprite image) { this.text = text; this.image = image; } }
        [Serializable] public class OptionDataList { public List<OptionData> options = new List<OptionData>(); }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        public Text captionText, itemText;
        public Image captionImage, itemImage;
        public RectTransform template;
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int v) => Set(v, false);
        void Set(int v, bool notify)
        {
            v = Mathf.Clamp(v, 0, Math.Max(0, m_Options.Count - 1));
            if (v == m_Value) return;
            m_Value = v; RefreshShownValue();
            if (notify) onValueChanged.Invoke(v);
        }
        /// <summary>
        /// Only the caption text is updated; Unity also copies the chosen option's sprite to
        /// captionImage and enables the image only when that sprite is not null.
        /// </summary>
        public void RefreshShownValue() { if (captionText != null) captionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : ""; }
        public void AddOptions(List<OptionData> o) { m_Options.AddRange(o); RefreshShownValue(); }
        public void AddOptions(List<string> o) { foreach (var s in o) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        /// <summary>
        /// Show and Hide do nothing, and no list is built from template; in Unity, Show builds the
        /// option list and Hide removes it.
        /// </summary>
        public void Show() { }
        public void Hide() { }
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        public Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public ContentType contentType;
        public LineType lineType;
        public bool readOnly;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public bool isFocused { get; private set; }
        public string text
        {
            get => m_Text;
            set
            {
                var v = value ?? "";
                // Only characterLimit is applied; Unity also strips newlines for SingleLine and
                // validates characters for content types other than Standard.
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        /// <summary>
        /// This skips characterLimit and leaves textComponent unchanged; Unity's version applies
        /// the limit and refreshes the label, and only onValueChanged is left out.
        /// </summary>
        public void SetTextWithoutNotify(string v) => m_Text = v ?? "";
        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField() { if (isFocused) { isFocused = false; onEndEdit.Invoke(m_Text); } }
    }

    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f, decelerationRate = 0.135f, scrollSensitivity = 1;
        public Scrollbar horizontalScrollbar, verticalScrollbar;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity { get; set; }
        RectTransform View => viewport != null ? viewport : (RectTransform)transform;
        Vector2 Slack => content == null ? Vector2.zero : Vector2.Max(Vector2.zero, content.rect.size - View.rect.size);
        // Normalized position 0 = left/bottom, 1 = right/top, measured by the content's offset inside the view.
        float GetNorm(int axis)
        {
            var slack = Slack[axis];
            if (content == null || slack <= 0) return axis == 1 ? 1 : 0;
            var p = content.anchoredPosition[axis];
            return axis == 0 ? Mathf.Clamp01(-p / slack) : Mathf.Clamp01(1 + p / slack);
        }
        void SetNorm(int axis, float v)
        {
            if (content == null) return;
            var slack = Slack[axis];
            var pos = content.anchoredPosition;
            pos[axis] = axis == 0 ? -v * slack : (v - 1) * slack;
            if (pos == content.anchoredPosition) return;
            content.anchoredPosition = pos;
            onValueChanged.Invoke(normalizedPosition);
        }
        public float horizontalNormalizedPosition { get => GetNorm(0); set => SetNorm(0, value); }
        public float verticalNormalizedPosition { get => GetNorm(1); set => SetNorm(1, value); }
        public Vector2 normalizedPosition { get => new Vector2(GetNorm(0), GetNorm(1)); set { SetNorm(0, value.x); SetNorm(1, value.y); } }
        public void StopMovement() => velocity = Vector2.zero;
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            var d = eventData.delta;
            // The delta is added without bounds, ignoring movementType, elasticity, inertia and
            // which pointer button is used; Unity clamps the content or rubber-bands it and keeps
            // a velocity for inertia.
            content.anchoredPosition += new Vector2(horizontal ? d.x : 0, vertical ? d.y : 0);
            onValueChanged.Invoke(normalizedPosition);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData eventData)
        {
            if (content == null) return;
            var d = eventData.scrollDelta * scrollSensitivity;
            content.anchoredPosition += new Vector2(horizontal ? d.x : 0, vertical ? -d.y : 0);
            onValueChanged.Invoke(normalizedPosition);
        }
        public virtual void Rebuild(CanvasUpdate executing) { }
    }
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

    public interface ILayoutElement { float minWidth { get; } float preferredWidth { get; } float flexibleWidth { get; } float minHeight { get; } float preferredHeight { get; } float flexibleHeight { get; } int layoutPriority { get; } }
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }

    public abstract class LayoutGroup : UIBehaviour, ILayoutGroup
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment;
        public RectTransform rectTransform => (RectTransform)transform;
        protected List<RectTransform> rectChildren
        {
            get { var l = new List<RectTransform>(); foreach (Transform c in transform) if (c.gameObject.activeSelf && c is RectTransform r) l.Add(r); return l; }
        }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true, childForceExpandHeight = true, childControlWidth, childControlHeight, childScaleWidth, childScaleHeight, reverseArrangement;
    }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutVertical()
        {
            // Only y is set, stacking down from the top padding; Unity also places x by padding
            // and childAlignment and sizes children according to the childControl and
            // childForceExpand flags.
            float y = -padding.top;
            foreach (var c in rectChildren) { c.anchoredPosition = new Vector2(c.anchoredPosition.x, y - c.rect.height * (1 - c.pivot.y)); y -= c.rect.height + spacing; }
        }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal()
        {
            float x = padding.left;
            foreach (var c in rectChildren) { c.anchoredPosition = new Vector2(x + c.rect.width * c.pivot.x, c.anchoredPosition.y); x += c.rect.width + spacing; }
        }
    }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Corner startCorner;
        public Axis startAxis;
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public Constraint constraint;
        public int constraintCount = 2;
        int Columns(int n)
        {
            if (constraint == Constraint.FixedColumnCount) return Math.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount) return Math.Max(1, (n + constraintCount - 1) / Math.Max(1, constraintCount));
            var w = rectTransform.rect.width - padding.horizontal + spacing.x;
            return Math.Max(1, (int)(w / (cellSize.x + spacing.x)));
        }
        void Place()
        {
            var ch = rectChildren; int cols = Columns(ch.Count);
            for (int i = 0; i < ch.Count; i++)
            {
                int col = i % cols, row = i / cols;
                if (startAxis == Axis.Vertical) { int rows = Math.Max(1, (ch.Count + cols - 1) / cols); col = i / rows; row = i % rows; }
                ch[i].sizeDelta = cellSize;
                // Cells always start from the upper left; startCorner and childAlignment are
                // ignored, while Unity honours both.
                ch[i].anchoredPosition = new Vector2(padding.left + col * (cellSize.x + spacing.x) + cellSize.x * ch[i].pivot.x, -padding.top - row * (cellSize.y + spacing.y) - cellSize.y * (1 - ch[i].pivot.y));
            }
        }
        public override void SetLayoutHorizontal() => Place();
        public override void SetLayoutVertical() => Place();
    }
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit, verticalFit;
        public virtual void SetLayoutHorizontal() { }
        /// <summary>
        /// Only verticalFit PreferredSize with a Text on the object is handled; Unity fits either
        /// axis to the min or preferred size reported by any layout element on the object.
        /// </summary>
        public virtual void SetLayoutVertical()
        {
            if (verticalFit != FitMode.PreferredSize) return;
            var rt = (RectTransform)transform;
            var t = GetComponent<Text>();
            if (t != null) rt.sizeDelta = new Vector2(rt.sizeDelta.x, t.preferredHeight);
        }
    }
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public bool ignoreLayout;
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
        public float flexibleWidth { get; set; } = -1;
        public float flexibleHeight { get; set; } = -1;
        public int layoutPriority { get; set; } = 1;
    }
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            // Each controller runs its horizontal pass and then its vertical pass before the next
            // one, and CalculateLayoutInput is never called; Unity computes layout inputs children
            // first and runs all horizontal passes before all vertical ones.
            foreach (var c in layoutRoot.GetComponentsInChildren<ILayoutController>()) { c.SetLayoutHorizontal(); c.SetLayoutVertical(); }
        }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
    public static class LayoutUtility
    {
        /// <summary>
        /// Only a Text component is consulted, otherwise the current rect size is used; Unity asks
        /// every ILayoutElement on the object and respects layoutPriority.
        /// </summary>
        public static float GetPreferredHeight(RectTransform rect) { var t = rect.GetComponent<Text>(); return t != null ? t.preferredHeight : rect.rect.height; }
        public static float GetPreferredWidth(RectTransform rect) { var t = rect.GetComponent<Text>(); return t != null ? t.preferredWidth : rect.rect.width; }
    }

    public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
    public class RectMask2D : UIBehaviour { }
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode;
        public ScreenMatchMode screenMatchMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight, scaleFactor = 1;
    }
    public class GraphicRaycaster : BaseRaycaster { public bool ignoreReversedGraphics = true; }
    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }
    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
    }
    /// <summary>
    /// ModifyMesh leaves the mesh unchanged; Unity's Shadow adds an offset copy of the vertices in
    /// effectColor, and Outline adds four.
    /// </summary>
    public class Shadow : BaseMeshEffect { public Color effectColor = new Color(0, 0, 0, 0.5f); public Vector2 effectDistance = new Vector2(1, -1); public bool useGraphicAlpha = true; public override void ModifyMesh(VertexHelper vh) { } }
    public class Outline : Shadow { }
}
