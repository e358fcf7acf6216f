// Stand-in for Unity's asset classes: Texture, Texture2D, Sprite, Shader, Material and Mesh
// (data only; nothing is uploaded or drawn).
using System.Collections.Generic;

namespace UnityEngine {
    public class Texture : Object {
        int m_Width, m_Height;

        protected Texture() { }
        internal Texture(int width, int height) { m_Width = width; m_Height = height; }

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture {
        static Texture2D s_White;

        public Texture2D(int width, int height) : base(width, height) { }

        /// A shared 4x4 white texture.
        public static Texture2D whiteTexture {
            get {
                if (ReferenceEquals(s_White, null)) s_White = new Texture2D(4, 4) { name = "UnityWhite" };
                return s_White;
            }
        }
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Sprite : Object {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        Vector4 m_Border;
        float m_PixelsPerUnit;

        Sprite() { }

        /// pivot is given as a fraction of rect (as Unity); Sprite.pivot answers it in pixels.
        /// border is (left, bottom, right, top) in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0,
            SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4)) {
            return new Sprite {
                m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_Border = border, m_PixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : ""
            };
        }

        public Texture2D texture { get { return m_Texture; } }
        /// No alpha-split textures here: always null.
        public Texture2D associatedAlphaSplitTexture { get { return null; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public Vector4 border { get { return m_Border; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
    }

    public sealed class Shader : Object {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader() { }

        /// The shader of that name; made on first request, since no shader files exist here.
        public static Shader Find(string name) {
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s)) {
                s = new Shader { name = name };
                s_Shaders[name] = s;
            }
            return s;
        }
    }

    public class Material : Object {
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly List<string> m_Keywords = new List<string>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        /// A copy of source: shader, properties and keywords.
        public Material(Material source) {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
            foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
            m_Keywords.AddRange(source.m_Keywords);
        }

        public Shader shader { get; set; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }

        public void EnableKeyword(string keyword) { if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
        public string[] shaderKeywords { get { return m_Keywords.ToArray(); } }
    }

    public sealed class Mesh : Object {
        public Mesh() { Clear(); }

        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public Color32[] colors32 { get; set; }
        public int[] triangles { get; set; }

        public Color[] colors {
            get {
                var c = new Color[colors32.Length];
                for (int i = 0; i < c.Length; i++) c[i] = colors32[i];
                return c;
            }
            set {
                var c = new Color32[value.Length];
                for (int i = 0; i < c.Length; i++) c[i] = value[i];
                colors32 = c;
            }
        }

        public int vertexCount { get { return vertices.Length; } }

        public void Clear() {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            colors32 = new Color32[0];
            triangles = new int[0];
        }
    }
}
