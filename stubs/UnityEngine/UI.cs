// Stand-in for Unity's UnityEngine.UI package: graphics whose meshes are built through
// OnPopulateMesh into a VertexHelper at the end of each frame, and the UI components as data
// (Text, Image, RawImage, Button, Slider, Scrollbar, ScrollRect, layout pieces, CanvasScaler).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    /// The end-of-frame canvas pass (Engine.willRenderCanvases): root canvases sized to the
    /// screen, aspect ratio fitters, then dirty graphics rebuild their meshes.
    static class CanvasUpdateRegistry {
        internal static readonly List<Graphic> s_Graphics = new List<Graphic>();
        internal static readonly List<AspectRatioFitter> s_Fitters = new List<AspectRatioFitter>();
        internal static readonly List<Canvas> s_Canvases = new List<Canvas>();
        static readonly VertexHelper s_VertexHelper = new VertexHelper();
        static bool s_Hooked;

        internal static void Hook() {
            if (s_Hooked) return;
            s_Hooked = true;
            Engine.willRenderCanvases += PerformUpdate;
        }

        internal static void PerformUpdate() {
            foreach (Canvas c in s_Canvases.ToArray()) {
                if (c == null) s_Canvases.Remove(c);
                else DriveCanvas(c);
            }
            foreach (AspectRatioFitter f in s_Fitters.ToArray()) {
                if (f == null) s_Fitters.Remove(f);
                else if (f.IsActive()) f.UpdateRect();
            }
            foreach (Graphic g in s_Graphics.ToArray()) {
                if (g == null) { s_Graphics.Remove(g); continue; }
                if (!g.IsActive()) continue;
                Rect r = g.rectTransform.rect;
                if (!g.m_VertsDirty && r == g.m_LastRect) continue;
                g.m_VertsDirty = false;
                g.m_LastRect = r;
                try {
                    s_VertexHelper.Clear();
                    g.DoPopulateMesh(s_VertexHelper);
                    if (g.canvasMesh == null) g.canvasMesh = new Mesh();
                    s_VertexHelper.FillMesh(g.canvasMesh);
                } catch (Exception e) {
                    Debug.LogError(e.ToString());
                }
            }
        }

        /// A root screen-space canvas covers the screen: size = screen / scale, scaled by the factor.
        internal static void DriveCanvas(Canvas c) {
            Hook();
            if (!s_Canvases.Contains(c)) s_Canvases.Add(c);
            if (!c.isActiveAndEnabled || c.renderMode == RenderMode.WorldSpace || !c.isRootCanvas) return;
            CanvasScaler scaler = c.GetComponent<CanvasScaler>();
            float s = scaler != null && scaler.enabled ? scaler.ComputeScaleFactor() : c.scaleFactor;
            if (s <= 0f) s = 1f;
            c.scaleFactor = s;
            RectTransform rt = (RectTransform)c.transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.localScale = new Vector3(s, s, s);
            // Only an overlay canvas is moved to the screen centre; a ScreenSpaceCamera canvas is
            // not placed in front of any camera, whereas Unity sets such a canvas before its
            // camera at the plane distance.
            if (c.renderMode == RenderMode.ScreenSpaceOverlay) rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    /// Vertices and triangles of a graphic, copied into a Mesh by FillMesh.
    public class VertexHelper : IDisposable {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        readonly List<Color32> m_Colors = new List<Color32>();
        readonly List<Vector2> m_Uv0s = new List<Vector2>();
        readonly List<int> m_Indices = new List<int>();

        public VertexHelper() { }

        /// Starts with the mesh's vertices and triangles.
        public VertexHelper(Mesh m) {
            // Only positions, colours, first UVs and triangles are copied; Unity's constructor
            // also takes the mesh's normals, tangents and further UV channels.
            m_Positions.AddRange(m.vertices);
            m_Colors.AddRange(m.colors32);
            m_Uv0s.AddRange(m.uv);
            m_Indices.AddRange(m.triangles);
        }

        public void Clear() {
            m_Positions.Clear();
            m_Colors.Clear();
            m_Uv0s.Clear();
            m_Indices.Clear();
        }

        /// <summary>
        /// No normal or tangent is kept for the vertex; Unity's overload fills in a default normal
        /// and tangent.
        /// </summary>
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) {
            m_Positions.Add(position);
            m_Colors.Add(color);
            m_Uv0s.Add(uv0);
        }

        public void AddTriangle(int idx0, int idx1, int idx2) {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        public void FillMesh(Mesh mesh) {
            mesh.Clear();
            if (m_Positions.Count >= 65000) throw new ArgumentException("Mesh can not have more than 65000 vertices");
            mesh.vertices = m_Positions.ToArray();
            mesh.colors32 = m_Colors.ToArray();
            mesh.uv = m_Uv0s.ToArray();
            mesh.triangles = m_Indices.ToArray();
        }

        public void Dispose() { Clear(); }
    }

    /// A UI element drawn as a mesh. A dirty (or resized) active graphic rebuilds canvasMesh
    /// through OnPopulateMesh at the end of the frame.
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour {
        protected static Material s_DefaultUI;
        protected static Texture2D s_WhiteTexture = Texture2D.whiteTexture;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        internal bool m_VertsDirty = true;
        internal Rect m_LastRect;

        /// Stand-in: the mesh last built for this graphic (what Unity would hand the CanvasRenderer).
        [NonSerialized] public Mesh canvasMesh;

        public static Material defaultGraphicMaterial {
            get {
                if (ReferenceEquals(s_DefaultUI, null)) s_DefaultUI = new Material(Shader.Find("UI/Default"));
                return s_DefaultUI;
            }
        }

        public virtual Color color {
            get { return m_Color; }
            set { if (!m_Color.Equals(value)) { m_Color = value; SetVerticesDirty(); } }
        }

        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

        public virtual Material material {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { if (m_Material != value) { m_Material = value; SetMaterialDirty(); } }
        }

        public virtual Texture mainTexture { get { return s_WhiteTexture; } }

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetVerticesDirty() { m_VertsDirty = true; }
        /// <summary>
        /// Empty here, so a material change only stores the value; Unity's version registers the
        /// graphic for a material rebuild.
        /// </summary>
        public virtual void SetMaterialDirty() { }

        /// The rect the graphic fills, in local space.
        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

        protected override void OnEnable() {
            base.OnEnable();
            CanvasUpdateRegistry.Hook();
            if (!CanvasUpdateRegistry.s_Graphics.Contains(this)) CanvasUpdateRegistry.s_Graphics.Add(this);
            SetAllDirty();
        }

        protected override void OnDisable() {
            CanvasUpdateRegistry.s_Graphics.Remove(this);
            base.OnDisable();
        }

        internal void DoPopulateMesh(VertexHelper vh) { OnPopulateMesh(vh); }

        /// Default mesh: one quad over the rect in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh) {
            Rect r = GetPixelAdjustedRect();
            Vector4 v = new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
            FillQuad(vh, v, new Vector4(0f, 0f, 1f, 1f), color);
        }

        internal static void FillQuad(VertexHelper vh, Vector4 v, Vector4 uv, Color32 color32) {
            vh.Clear();
            vh.AddVert(new Vector3(v.x, v.y), color32, new Vector2(uv.x, uv.y));
            vh.AddVert(new Vector3(v.x, v.w), color32, new Vector2(uv.x, uv.w));
            vh.AddVert(new Vector3(v.z, v.w), color32, new Vector2(uv.z, uv.w));
            vh.AddVert(new Vector3(v.z, v.y), color32, new Vector2(uv.z, uv.y));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic {
    }

    /// No font here: a Text holds its string and settings and builds an empty mesh.
    public class Text : MaskableGraphic {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_BestFit;

        public virtual string text {
            get { return m_Text; }
            set {
                if (value == null) value = "";
                if (m_Text != value) { m_Text = value; SetVerticesDirty(); }
            }
        }
        public int fontSize { get { return m_FontSize; } set { if (m_FontSize != value) { m_FontSize = value; SetVerticesDirty(); } } }
        public TextAnchor alignment { get { return m_Alignment; } set { if (m_Alignment != value) { m_Alignment = value; SetVerticesDirty(); } } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { if (m_BestFit != value) { m_BestFit = value; SetVerticesDirty(); } } }

        protected override void OnPopulateMesh(VertexHelper toFill) { toFill.Clear(); }
    }

    /// A sprite stretched over the rect (Unity's Simple type).
    public class Image : MaskableGraphic {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        /// <summary>
        /// Image does not override mainTexture, so it stays the white texture even with a sprite
        /// set; Unity's Image reports the sprite's texture.
        /// </summary>
        public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite != value) { m_Sprite = value; SetAllDirty(); } } }
        public float fillAmount {
            get { return m_FillAmount; }
            set { value = Mathf.Clamp01(value); if (m_FillAmount != value) { m_FillAmount = value; SetVerticesDirty(); } }
        }

        protected override void OnPopulateMesh(VertexHelper toFill) {
            if (sprite == null) { base.OnPopulateMesh(toFill); return; }
            Rect r = GetPixelAdjustedRect();
            FillQuad(toFill, new Vector4(r.x, r.y, r.xMax, r.yMax), Sprites.DataUtility.GetOuterUV(sprite), color);
        }
    }

    public class RawImage : MaskableGraphic {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>
        /// mainTexture is not overridden here either, so the assigned texture is not reported
        /// through it as in Unity's RawImage.
        /// </summary>
        public Texture texture { get { return m_Texture; } set { if (m_Texture != value) { m_Texture = value; SetAllDirty(); } } }

        protected override void OnPopulateMesh(VertexHelper vh) {
            Rect r = GetPixelAdjustedRect();
            FillQuad(vh, new Vector4(r.x, r.y, r.xMax, r.yMax), new Vector4(m_UVRect.xMin, m_UVRect.yMin, m_UVRect.xMax, m_UVRect.yMax), color);
        }
    }

    public class Selectable : UIBehaviour {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// interactable, and no CanvasGroup above (up to one with ignoreParentGroups) forbids it.
        public virtual bool IsInteractable() {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent) {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled) {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) break;
                }
            }
            return true;
        }
    }

    /// The host sends taps through IPointerClickHandler; onClick runs when the button is active and interactable.
    public class Button : Selectable, IPointerClickHandler {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press() {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
    }

    public class Slider : Selectable {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public float minValue { get { return m_MinValue; } set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers != value) { m_WholeNumbers = value; Set(m_Value); } } }

        /// Clamped to [minValue, maxValue] (rounded if wholeNumbers); onValueChanged runs when it changes.
        public virtual float value {
            get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        protected virtual void Set(float input) {
            float v = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            // Only the value and the event change; no fill or handle rect is moved, unlike Unity's
            // Slider, which updates its visuals here.
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        /// Clamped to [0, 1]; onValueChanged runs when it changes.
        public float value {
            get { return m_Value; }
            set {
                float v = Mathf.Clamp01(value);
                if (m_Value == v) return;
                m_Value = v;
                // No handle rect is resized or moved; Unity's Scrollbar also updates its handle
                // when the value changes.
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    /// No dragging: the content moves when a script or verticalNormalizedPosition moves it, and
    /// each move raises onValueChanged in the next LateUpdate, as in the engine.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 m_PrevPosition;

        public RectTransform content { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        /// 0 with the content's bottom on the view's bottom, 1 with its top on the view's top.
        public float verticalNormalizedPosition {
            // When the content is no taller than the view this gives 0; Unity gives 1 or 0 by
            // whether the view's bottom lies above the content's bottom.
            get { float hidden = Hidden(); return hidden <= 0 ? 0 : -Bottom() / hidden; }
            set { content.anchoredPosition += new Vector2(0, -value * Hidden() - Bottom()); }
        }

        RectTransform view { get { return (RectTransform)transform; } }

        // How far the content's bottom edge lies above the view's, in the view's units.
        float Bottom() {
            return view.InverseTransformPoint(content.TransformPoint(new Vector3(0, content.rect.yMin, 0))).y - view.rect.yMin;
        }

        float Hidden() { return content.rect.height - view.rect.height; }

        /// <summary>
        /// Only the event is raised; Unity's LateUpdate also runs inertia, elastic movement and
        /// clamping of the content.
        /// </summary>
        void LateUpdate() {
            if (content == null || content.anchoredPosition == m_PrevPosition) return;
            m_PrevPosition = content.anchoredPosition;
            onValueChanged.Invoke(new Vector2(0, verticalNormalizedPosition));
        }
    }

    /// Data only: children are not laid out.
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
    }

    public class GridLayoutGroup : LayoutGroup {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }

    /// Data only: read by layout groups in Unity; -1 means unset.
    public class LayoutElement : UIBehaviour {
        public virtual float minWidth { get; set; } = -1f;
        public virtual float minHeight { get; set; } = -1f;
        public virtual float preferredWidth { get; set; } = -1f;
        public virtual float preferredHeight { get; set; } = -1f;
    }

    /// Resizes its RectTransform to aspectRatio (width / height) in the end-of-frame canvas pass.
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;

        RectTransform rectTransform { get { return (RectTransform)transform; } }

        protected override void OnEnable() {
            base.OnEnable();
            CanvasUpdateRegistry.Hook();
            if (!CanvasUpdateRegistry.s_Fitters.Contains(this)) CanvasUpdateRegistry.s_Fitters.Add(this);
        }

        protected override void OnDisable() {
            CanvasUpdateRegistry.s_Fitters.Remove(this);
            base.OnDisable();
        }

        internal void UpdateRect() {
            RectTransform rt = rectTransform;
            switch (aspectMode) {
                case AspectMode.HeightControlsWidth:
                    SetSize(rt, 0, rt.rect.height * aspectRatio);
                    break;
                case AspectMode.WidthControlsHeight:
                    SetSize(rt, 1, rt.rect.width / aspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    rt.anchoredPosition = Vector2.zero;
                    Vector2 parentSize = GetParentSize();
                    Vector2 sizeDelta = Vector2.zero;
                    if ((parentSize.y * aspectRatio < parentSize.x) ^ (aspectMode == AspectMode.FitInParent))
                        sizeDelta.y = parentSize.x / aspectRatio - parentSize.y;
                    else
                        sizeDelta.x = parentSize.y * aspectRatio - parentSize.x;
                    rt.sizeDelta = sizeDelta;
                    break;
            }
        }

        // Sets the size along one axis, keeping the anchors (RectTransform.SetSizeWithCurrentAnchors).
        void SetSize(RectTransform rt, int axis, float size) {
            Vector2 sizeDelta = rt.sizeDelta;
            sizeDelta[axis] = size - GetParentSize()[axis] * (rt.anchorMax[axis] - rt.anchorMin[axis]);
            rt.sizeDelta = sizeDelta;
        }

        Vector2 GetParentSize() {
            RectTransform parent = transform.parent as RectTransform;
            return parent == null ? Vector2.zero : parent.rect.size;
        }
    }

    /// Gives the root canvas its scale factor (see CanvasUpdateRegistry.DriveCanvas).
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        ScaleMode m_UiScaleMode;
        float m_ScaleFactor = 1f;
        Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        ScreenMatchMode m_ScreenMatchMode;
        float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; Drive(); } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; Drive(); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; Drive(); } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; Drive(); } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; Drive(); } }

        protected override void OnEnable() {
            base.OnEnable();
            Drive();
        }

        // Resizes the canvas right away, so scripts see the scaled size before the first frame ends.
        void Drive() {
            Canvas c = GetComponent<Canvas>();
            if (c != null && isActiveAndEnabled) CanvasUpdateRegistry.DriveCanvas(c);
        }

        internal float ComputeScaleFactor() {
            // ConstantPhysicalSize also returns scaleFactor here; Unity computes that mode from
            // the screen's dpi and the scaler's physical unit settings.
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return scaleFactor;
            Vector2 screen = new Vector2(Screen.width, Screen.height);
            switch (screenMatchMode) {
                case ScreenMatchMode.Expand:
                    return Mathf.Min(screen.x / referenceResolution.x, screen.y / referenceResolution.y);
                case ScreenMatchMode.Shrink:
                    return Mathf.Max(screen.x / referenceResolution.x, screen.y / referenceResolution.y);
                default:
                    float logWidth = Mathf.Log(screen.x / referenceResolution.x, 2f);
                    float logHeight = Mathf.Log(screen.y / referenceResolution.y, 2f);
                    return Mathf.Pow(2f, Mathf.Lerp(logWidth, logHeight, matchWidthOrHeight));
            }
        }
    }
}
