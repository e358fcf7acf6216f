using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pooled set of bullets in 0..1 board space, and its renderer. Movers, lives, shooters and
/// spawners on the same object keep per-index data beside it; remove() swaps the last bullet into
/// the freed slot and raises onRemoved(i, last) so they move their data the same way.
/// </summary>
public class Bullets : MonoBehaviour {

    /// <summary>
    /// What the set holds. Sets of one kind share one sprite array: a set built at run time with no
    /// sprites of its own (weapon previews) takes the array of a set of the same kind.
    /// </summary>
    public enum Kind { PlayerShots, EnnemyShots, Ennemies, Bonus }

    public class BulletData {
        public Vector2 center;
        public int sprite;
        public float size;
        public Color32 color;
        /// <summary>Sprite rotation in radians; 0 draws the sprite as authored.</summary>
        public float angular;
        public int animIndex = -1;
        public float birthdate;
        public float deco_angularSpriteSpeed_a, deco_angularSpriteSpeed_b;
        public float deco_alphaSpritePeriode_a, deco_alphaSpritePeriode_b;
    }

    static readonly List<Bullets> all = new List<Bullets>();

    [SerializeField] BulletSprite[] s_;
    [SerializeField] Kind kind_;
    [SerializeField] PapierAMusique.Mode mode_ = PapierAMusique.Mode.Normal;
    [SerializeField] Shader shader_;
    public float global_rescale_sizes = 1;
    /// <summary>Board height over width: the x scale of sizes and spawn offsets.</summary>
    public float rewidth = 1;
    /// <summary>When false, rewidth follows the rect's aspect.</summary>
    public bool lockedRewidth;
    /// <summary>Sets that EnnemySp or a quest card initialise through InitBullets have it false.</summary>
    public bool autoInit = true;

    public BulletData[] bullets;
    public int count;

    /// <summary>Raised by remove(i) after bullet last has been moved into slot i.</summary>
    public event Action<int, int> onRemoved;

    public BulletSprite[] s {
        get {
            if (s_ == null || s_.Length == 0) {
                foreach (Bullets o in all) {
                    if (o != this && o.kind_ == kind_ && o.s_ != null && o.s_.Length > 0) {
                        s_ = o.s_;
                        break;
                    }
                }
            }
            return s_;
        }
        set { s_ = value; }
    }
    public Kind kind { get { return kind_; } set { kind_ = value; } }
    public PapierAMusique.Mode mode { get { return mode_; } set { mode_ = value; } }
    public Shader shader { get { return shader_; } set { shader_ = value; } }
    public PapierAMusique papierAMusique { get { return PapierAMusique.I(mode_); } }

    void Awake() {
        all.Add(this);
    }

    void OnDestroy() {
        all.Remove(this);
    }

    void Start() {
        if (autoInit) {
            InitBullets(null);
        }
    }

    void LateUpdate() {
        if (!lockedRewidth) {
            Rect r = ((RectTransform)transform).rect;
            if (r.width > 0) rewidth = r.height / r.width;
        }
    }

    #region pool

    /// <summary>Adds a still bullet with its sprite's size and the colour of that level; returns its index.</summary>
    public int AddBullet(int sprite, Vector2 center, float angular = 0, int level = 0, int animIndex = -1) {
        if (bullets == null || count == bullets.Length) {
            int n = bullets == null ? 0 : bullets.Length;
            Array.Resize(ref bullets, Mathf.Max(64, n * 2));
            for (int k = n; k < bullets.Length; k++) bullets[k] = new BulletData();
        }
        BulletSprite bs = s[sprite];
        BulletData d = bullets[count];
        d.center = center;
        d.sprite = sprite;
        d.size = bs.size * global_rescale_sizes;
        d.color = bs.color != null && level < bs.color.Length ? bs.color[level] : bs.c;
        d.angular = angular;
        d.animIndex = animIndex;
        d.birthdate = papierAMusique.time;
        d.deco_angularSpriteSpeed_a = bs.deco_angularSpriteSpeed_a;
        d.deco_angularSpriteSpeed_b = bs.deco_angularSpriteSpeed_b;
        d.deco_alphaSpritePeriode_a = bs.deco_alphaSpritePeriode_a;
        d.deco_alphaSpritePeriode_b = bs.deco_alphaSpritePeriode_b;
        return count++;
    }

    /// <summary>Moves the last bullet into slot i. Callers that remove while iterating go backwards.</summary>
    public void remove(int i) {
        int last = count - 1;
        BulletData d = bullets[i];
        bullets[i] = bullets[last];
        bullets[last] = d;
        count = last;
        if (onRemoved != null) onRemoved(i, last);
    }

    public void CleanBullets() {
        for (int i = count - 1; i >= 0; i--) remove(i);
    }

    /// <summary>The per-index move companions apply in their onRemoved handler.</summary>
    public static void MoveLast<T>(T[] a, int i, int last) {
        if (a == null || i >= a.Length) return;
        if (last < a.Length) {
            a[i] = a[last];
            a[last] = default(T);
        } else {
            a[i] = default(T);
        }
    }

    /// <summary>Grows a companion array to the pool's capacity.</summary>
    public void Fit<T>(ref T[] a) {
        int n = bullets == null ? 64 : bullets.Length;
        if (a == null || a.Length < n) Array.Resize(ref a, n);
    }

    #endregion

    #region geometry

    /// <summary>Circle overlap in board space; x distances count in height units.</summary>
    public bool hit(Vector2 c1, float r1, Vector2 c2, float r2) {
        float dx = (c1.x - c2.x) / rewidth;
        float dy = c1.y - c2.y;
        float r = r1 + r2;
        return dx * dx + dy * dy < r * r;
    }

    /// <summary>Circle against a beam that rises from beamPos with half width halfWidth.</summary>
    public bool hitLaser(Vector2 center, float size, Vector2 beamPos, float halfWidth) {
        return Mathf.Abs(center.x - beamPos.x) < halfWidth + size * rewidth && center.y + size > beamPos.y;
    }

    public Vector2 to01Position(Vector3 local) {
        Rect r = ((RectTransform)transform).rect;
        return new Vector2((local.x - r.xMin) / r.width, (local.y - r.yMin) / r.height);
    }

    public Vector3 toLocalPosition(Vector2 p01) {
        Rect r = ((RectTransform)transform).rect;
        return new Vector3(r.xMin + p01.x * r.width, r.yMin + p01.y * r.height, 0);
    }

    /// <summary>Bilinear map of p01 into rect (xMin, yMin, xMax, yMax).</summary>
    public static Vector2 appuv(Vector4 rect, Vector2 p01) {
        return new Vector2((1 - p01.x) * rect.x + p01.x * rect.z, (1 - p01.y) * rect.y + p01.y * rect.w);
    }

    public static Vector3 appuv(Vector4 rect, Vector2 p01, float z) {
        Vector2 v = appuv(rect, p01);
        return new Vector3(v.x, v.y, z);
    }

    /// <summary>
    /// The point at dist bullet sizes from b's centre, in direction angle turned by b's rotation;
    /// x is scaled by rewidth.
    /// </summary>
    public static Vector2 bangular(BulletData b, float angle, float rewidth, float dist) {
        float a = angle + b.angular;
        return b.center + new Vector2(Mathf.Cos(a) * rewidth, Mathf.Sin(a)) * (dist * b.size);
    }

    Vector3 world(Vector2 p01) {
        return transform.TransformPoint(toLocalPosition(p01));
    }

    public void DrawGizmosLine(Vector2 a, Vector2 b) {
        Gizmos.DrawLine(world(a), world(b));
    }

    public void DrawGizmosLine(Vector2 c, Vector2 a, Vector2 b) {
        DrawGizmosLine(c + a, c + b);
    }

    public void DrawGizmosCircle(Vector2 c, float r) {
        for (int i = 0; i < 12; i++) {
            DrawGizmosLine(c, Killer.angular(i, 12) * r, Killer.angular(i + 1, 12) * r);
        }
    }

    #endregion

    #region rendering

    readonly Dictionary<Texture, BulletsGraphic> graphics = new Dictionary<Texture, BulletsGraphic>();
    BulletsGraphic[] graphicOf = new BulletsGraphic[0];
    BulletSprite.SprRenderInfo[] infos = new BulletSprite.SprRenderInfo[0];
    BulletSprite.SprRenderInfo[] decoInfos = new BulletSprite.SprRenderInfo[0];

    /// <summary>
    /// Builds a renderer per texture for the flagged sprites only (null flags every sprite).
    /// Bullets whose sprite has no renderer are kept but not drawn.
    /// </summary>
    public void InitBullets(bool[] activeSprites) {
        BulletSprite[] sp = s;
        int n = sp == null ? 0 : sp.Length;
        graphicOf = new BulletsGraphic[n];
        infos = new BulletSprite.SprRenderInfo[n];
        decoInfos = new BulletSprite.SprRenderInfo[n];
        for (int i = 0; i < n; i++) {
            if (sp[i] == null || sp[i].s == null || (activeSprites != null && (i >= activeSprites.Length || !activeSprites[i]))) continue;
            Texture t = sp[i].texture;
            BulletsGraphic g;
            if (!graphics.TryGetValue(t, out g)) {
                GameObject go = new GameObject("bullets " + t.name, typeof(RectTransform));
                go.layer = gameObject.layer;
                RectTransform rt = (RectTransform)go.transform;
                rt.SetParent(transform, false);
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.one;
                rt.offsetMin = rt.offsetMax = Vector2.zero;
                g = go.AddComponent<BulletsGraphic>();
                g.owner = this;
                g.texture = t;
                g.raycastTarget = false;
                if (shader_ != null) g.material = new Material(shader_);
                graphics[t] = g;
            }
            graphicOf[i] = g;
            infos[i] = BulletSprite.computeapt(sp[i].s);
            if (sp[i].deco_Sprite != null) decoInfos[i] = BulletSprite.computeapt(sp[i].deco_Sprite);
        }
    }

    /// <summary>Adds the quads of every live bullet drawn by g.</summary>
    void Fill(BulletsGraphic g, VertexHelper vh) {
        Rect r = g.GetPixelAdjustedRect();
        Vector4 dim = new Vector4(r.xMin, r.yMin, r.xMax, r.yMax);
        float time = papierAMusique.time;
        int index = 0;
        for (int i = 0; i < count; i++) {
            BulletData b = bullets[i];
            if (b.sprite >= graphicOf.Length || graphicOf[b.sprite] != g) continue;
            BulletSprite bs = s[b.sprite];
            BulletSprite.SprRenderInfo info = infos[b.sprite];
            Color col = b.color;
            if (!bs.deco_devant) index = bs.decorate(dim, b, vh, index, rewidth, decoInfos[b.sprite], col, time, 0);
            for (int k = 0; k < 4; k++) {
                Vector2 p = bangular(b, info.angulars[k] + bs.baseangular, rewidth, info.dists[k]);
                vh.AddVert(appuv(dim, p, 0), col, info.uvs[k]);
            }
            vh.AddTriangle(index, index + 2, index + 1);
            vh.AddTriangle(index, index + 3, index + 2);
            index += 4;
            if (bs.decorations != null) {
                for (int k = 0; k < bs.decorations.Count; k++) {
                    BulletSprite.DecoData deco = bs.decorations[k];
                    if (deco.decoSprite == null) continue;
                    index = bs.decorate(dim, b, vh, index, rewidth, deco, BulletSprite.computeapt(deco.decoSprite), b.animIndex, time - b.birthdate, col, 0);
                }
            }
            if (bs.deco_devant) index = bs.decorate(dim, b, vh, index, rewidth, decoInfos[b.sprite], col, time, 0);
        }
    }

    /// <summary>Draws the bullets of one texture; the mesh is rebuilt every frame.</summary>
    public class BulletsGraphic : MaskableGraphic {
        public Bullets owner;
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

    #endregion
}
