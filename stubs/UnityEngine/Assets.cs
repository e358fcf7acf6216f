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

    public class Sprite : Object {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;

        Sprite() { }

        /// pivot is given as a fraction of rect (as Unity); Sprite.pivot answers it in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            return new Sprite {
                m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                name = texture != null ? texture.name : ""
            };
        }

        public Texture2D texture { get { return m_Texture; } }
        /// No alpha-split textures here: always null.
        public Texture2D associatedAlphaSplitTexture { get { return null; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        /// No 9-slice borders here: always zero.
        public Vector4 border { get { return Vector4.zero; } }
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
        readonly List<string> m_Keywords = new List<string>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        /// A copy of source: shader, properties and keywords.
        public Material(Material source) {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
            m_Keywords.AddRange(source.m_Keywords);
        }

        public Shader shader { get; set; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }

        public void EnableKeyword(string keyword) { if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword); }
    }

    public sealed class Mesh : Object {
        public Mesh() { Clear(); }

        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public Color32[] colors32 { get; set; }
        public int[] triangles { get; set; }

        public void Clear() {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            colors32 = new Color32[0];
            triangles = new int[0];
        }
    }
}
