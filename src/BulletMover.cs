using UnityEngine;

/// <summary>
/// Moves a Bullets set. Each frame it refreshes the set's bounding box and quad tree, which the
/// Killers query, and it applies hits: through the BulletLife of the same object when there is one,
/// otherwise a hit removes the bullet.
/// </summary>
public class BulletMover : MonoBehaviour {
    public Bullets bullets;
    /// <summary>Off: no quad tree, so nothing collides with this set.</summary>
    public bool use_quadtree = true;
    public QuadTree q { get; set; }
    /// <summary>Box around every bullet of the set, in board space.</summary>
    public Rect globalBoundingBox = new Rect(-100, -100, 0, 0);

    bool linked;
    BulletLife life_;

    /// <summary>The BulletLife of the same set, if any.</summary>
    protected BulletLife life {
        get {
            if (life_ == null) life_ = bullets.GetComponent<BulletLife>();
            return life_;
        }
    }

    /// <summary>Hooks the set once it is known; called again by hosts that set bullets after AddComponent.</summary>
    public virtual void Awake() {
        if (!bullets) bullets = GetComponent<Bullets>();
        Link();
    }

    protected void Link() {
        if (linked || !bullets) return;
        linked = true;
        if (q == null) q = new QuadTree(bullets);
        bullets.onRemoved += Removed;
    }

    protected virtual void OnDestroy() {
        if (linked && bullets) bullets.onRemoved -= Removed;
    }

    /// <summary>Moves the per-index data of bullet last into slot i.</summary>
    protected virtual void Removed(int i, int last) {
    }

    /// <summary>Whether collisions are indexed this frame.</summary>
    protected virtual bool collides { get { return use_quadtree; } }

    /// <summary>Refreshes globalBoundingBox and the quad tree.</summary>
    protected void Refresh() {
        Link();
        if (bullets.count == 0) {
            globalBoundingBox = new Rect(-100, -100, 0, 0);
            q.Clear();
            return;
        }
        float xmin = float.MaxValue, ymin = float.MaxValue, xmax = float.MinValue, ymax = float.MinValue;
        for (int i = 0; i < bullets.count; i++) {
            Bullets.BulletData d = bullets.bullets[i];
            float r = bullets.s[d.sprite].contentSize * d.size;
            float rx = r * bullets.rewidth;
            xmin = Mathf.Min(xmin, d.center.x - rx);
            ymin = Mathf.Min(ymin, d.center.y - r);
            xmax = Mathf.Max(xmax, d.center.x + rx);
            ymax = Mathf.Max(ymax, d.center.y + r);
        }
        globalBoundingBox = new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        if (collides) q.Rebuild(globalBoundingBox); else q.Clear();
    }

    /// <summary>True when bullet i is out of the board by more than margin plus its size.</summary>
    protected bool Outside(int i, float margin) {
        Bullets.BulletData d = bullets.bullets[i];
        float m = margin + d.size;
        return d.center.x < -m || d.center.y < -m || d.center.x > 1 + m || d.center.y > 1 + m;
    }

    /// <summary>Bullets that take no damage right now (they still stop shots).</summary>
    protected virtual bool Immortal(int i) {
        return false;
    }

    /// <summary>
    /// Damages bullet i, or destroys it when how is Destroyed. Without a BulletLife every hit
    /// removes the bullet. A dead bullet that is still kept answers Ignored.
    /// </summary>
    public BulletMoverInfo.HitStatus HasBeenHit(int i, float damage, BulletMoverInfo.HitStatus how = BulletMoverInfo.HitStatus.Hit) {
        BulletLife l = life;
        if (l == null) {
            bullets.remove(i);
            return BulletMoverInfo.HitStatus.Destroyed;
        }
        if (l.life[i] <= 0) {
            return BulletMoverInfo.HitStatus.Ignored;
        }
        if (how == BulletMoverInfo.HitStatus.Hit && Immortal(i)) {
            return BulletMoverInfo.HitStatus.Hit;
        }
        return l.Damage(i, how == BulletMoverInfo.HitStatus.Destroyed ? l.life[i] : damage);
    }
}
