using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI particle system of textured triangles in the 0..1 space of its rect. Each particle drifts
/// (speed and acceleration), spins, and fades and scales with its curves over a life of 1/speed
/// seconds on the system's own clock: real time when global_time, else the clock of mode.
/// </summary>
public class Particule : MonoBehaviour {

    /// <summary>Muzzle effects of a volley: at the weapon's fixed positions, or at each bullet.</summary>
    public enum FxMode { FxPreDef, FxPerBullet }

    /// <summary>A triangle vertex: texture coordinates, colour, and a position kept in polar form.</summary>
    [Serializable]
    public struct PT {
        public Vector2 uv;
        public Color color;
        public float angular;
        public float rayon;

        public PT(Particule p, Vector2 uv, Color c, float angular, float rayon) {
            this.uv = uv;
            color = c;
            this.angular = angular;
            this.rayon = rayon;
        }

        public PT(Particule p, Vector2 uv, Vector2 pos, Color c) {
            this.uv = uv;
            color = c;
            angular = Mathf.Atan2(pos.y, pos.x);
            rayon = pos.magnitude;
        }

        public Vector2 pt {
            get { return new Vector2(Mathf.Cos(angular), Mathf.Sin(angular)) * rayon; }
            set {
                angular = Mathf.Atan2(value.y, value.x);
                rayon = value.magnitude;
            }
        }

        public float __rayon { get { return rayon; } set { rayon = value; } }

        /// <summary>The same vertex with uv (0..1 in the sprite) mapped into the sprite's outer UV rect.</summary>
        public PT appUV(Vector4 outer, Vector4 inner, Vector2 pivotUV) {
            PT r = this;
            r.uv = Bullets.appuv(outer, uv);
            return r;
        }

        public PT move(Particule p, Vector2 d) {
            return move(d);
        }

        public PT move(Vector2 d) {
            PT r = this;
            r.pt = pt + d;
            return r;
        }

        public static PT operator *(PT a, float f) {
            PT r = a;
            r.pt = a.pt * f;
            r.uv = a.uv * f;
            r.color = a.color * f;
            return r;
        }

        public static PT operator +(PT a, PT b) {
            PT r = a;
            r.pt = a.pt + b.pt;
            r.uv = a.uv + b.uv;
            r.color = a.color + b.color;
            return r;
        }
    }

    /// <summary>One live particle.</summary>
    public class ParticuleData {
        public AnimationCurve alpha, scale, globalScale;
        public Sprite sprite;
        public float size;
        public Vector2 center;
        public PT p1, p2, p3;
        public Vector2 deriv1, deriv2;
        public float rotSpeed1, rotSpeed2;
        public float speed;
        public float birth;

        /// <summary>A random vector of length at most r.</summary>
        public static Vector2 randomPtprime(float r) {
            float a = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
            float l = UnityEngine.Random.Range(0f, r);
            return new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * l;
        }
    }

    public PapierAMusique.Mode mode;
    public Shader shaderUI;
    /// <summary>Run on real time instead of the clock of mode.</summary>
    public bool global_time;
    public int count;
    public float time;
    public float deltatime;

    ParticuleData[] particles = new ParticuleData[0];
    readonly Dictionary<Texture, ParticuleGraphic> graphics = new Dictionary<Texture, ParticuleGraphic>();

    void Update() {
        deltatime = global_time ? Time.deltaTime : PapierAMusique.I(mode).deltaTime;
        time += deltatime;
        for (int i = count - 1; i >= 0; i--) {
            if ((time - particles[i].birth) * particles[i].speed >= 1) {
                count--;
                ParticuleData d = particles[i];
                particles[i] = particles[count];
                particles[count] = d;
            }
        }
    }

    public void Reset() {
        count = 0;
    }

    /// <summary>Adds one triangle; its vertices are offsets from center, scaled by size and the curves.</summary>
    public int AddBullet(AnimationCurve alpha, AnimationCurve scale, float size, AnimationCurve globalScale, Sprite s, Vector2 center, PT p1, PT p2, PT p3, Vector2 deriv1, Vector2 deriv2, float rotSpeed1, float rotSpeed2, float speed) {
        LoadRendererFor(s);
        if (count == particles.Length) {
            int n = particles.Length;
            Array.Resize(ref particles, Mathf.Max(64, n * 2));
            for (int k = n; k < particles.Length; k++) particles[k] = new ParticuleData();
        }
        ParticuleData d = particles[count];
        d.alpha = alpha;
        d.scale = scale;
        d.globalScale = globalScale;
        d.sprite = s;
        d.size = size;
        d.center = center;
        d.p1 = p1;
        d.p2 = p2;
        d.p3 = p3;
        d.deriv1 = deriv1;
        d.deriv2 = deriv2;
        d.rotSpeed1 = rotSpeed1;
        d.rotSpeed2 = rotSpeed2;
        d.speed = speed;
        d.birth = time;
        return count++;
    }

    /// <summary>Makes sure a renderer exists for the sprite's texture.</summary>
    public void LoadRendererFor(Sprite s) {
        Texture t = s.texture;
        if (graphics.ContainsKey(t)) return;
        GameObject go = new GameObject("particles " + t.name, typeof(RectTransform));
        go.layer = gameObject.layer;
        RectTransform rt = (RectTransform)go.transform;
        rt.SetParent(transform, false);
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMin = rt.offsetMax = Vector2.zero;
        ParticuleGraphic g = go.AddComponent<ParticuleGraphic>();
        g.owner = this;
        g.texture = t;
        g.raycastTarget = false;
        if (shaderUI != null) g.material = new Material(shaderUI);
        graphics[t] = g;
    }

    public void LoadRendererFor(List<Sprite> sprites) {
        foreach (Sprite s in sprites) LoadRendererFor(s);
    }

    void Fill(ParticuleGraphic g, VertexHelper vh) {
        Rect r = g.GetPixelAdjustedRect();
        Vector4 dim = new Vector4(r.xMin, r.yMin, r.xMax, r.yMax);
        // Offsets count in rect heights, so x is scaled by the aspect.
        float rewidth = r.width > 0 ? r.height / r.width : 1;
        int index = 0;
        for (int i = 0; i < count; i++) {
            ParticuleData d = particles[i];
            if (d.sprite.texture != g.texture) continue;
            float age = time - d.birth;
            float t = Mathf.Clamp01(age * d.speed);
            float a = d.alpha != null ? d.alpha.Evaluate(t) : 1;
            float sc = d.size * (d.scale != null ? d.scale.Evaluate(t) : 1) * (d.globalScale != null ? d.globalScale.Evaluate(t) : 1);
            Vector2 c = d.center + d.deriv1 * age + d.deriv2 * (age * age / 2);
            float rot = d.rotSpeed1 * age + d.rotSpeed2 * (age * age / 2);
            Vert(vh, dim, c, d.p1, sc, rot, a, rewidth);
            Vert(vh, dim, c, d.p2, sc, rot, a, rewidth);
            Vert(vh, dim, c, d.p3, sc, rot, a, rewidth);
            vh.AddTriangle(index, index + 1, index + 2);
            index += 3;
        }
    }

    static void Vert(VertexHelper vh, Vector4 dim, Vector2 c, PT p, float sc, float rot, float alpha, float rewidth) {
        Vector2 o = KillerBlade.Rotate(p.pt * sc, rot);
        Color col = p.color;
        col.a *= alpha;
        vh.AddVert(Bullets.appuv(dim, c + new Vector2(o.x * rewidth, o.y), 0), col, p.uv);
    }

    /// <summary>Draws the particles of one texture; the mesh is rebuilt every frame.</summary>
    public class ParticuleGraphic : MaskableGraphic {
        public Particule owner;
        public Texture texture;
        public override Texture mainTexture { get { return texture != null ? texture : s_WhiteTexture; } }
        void LateUpdate() {
            SetVerticesDirty();
        }
        protected override void OnPopulateMesh(VertexHelper vh) {
            vh.Clear();
            if (owner != null) owner.Fill(this, vh);
        }
    }
}
