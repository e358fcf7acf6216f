using UnityEngine;

/// <summary>
/// Keeps enemy parts at a polar offset on their parent enemy (in the parent mover's set), turning
/// with it. A part goes when its parent goes; a part marked nextPhaseOnDestroy sends its parent to
/// its next phase when it dies; an immortal part takes no damage.
/// </summary>
public class BulletMoverParts : BulletMover {
    /// <summary>The mover of the parent enemies.</summary>
    public BulletMover parent;

    int[] parentIndex, immortel;
    float[] rayon, angular;
    bool[] nextPhaseOnDestroy;
    bool parentLinked;

    protected override void OnDestroy() {
        base.OnDestroy();
        if (!parentLinked) return;
        if (parent && parent.bullets) parent.bullets.onRemoved -= ParentRemoved;
        if (life != null) life.onDeath -= OnPartDeath;
    }

    protected override void Removed(int i, int last) {
        Bullets.MoveLast(parentIndex, i, last);
        Bullets.MoveLast(immortel, i, last);
        Bullets.MoveLast(rayon, i, last);
        Bullets.MoveLast(angular, i, last);
        Bullets.MoveLast(nextPhaseOnDestroy, i, last);
    }

    /// <summary>The parent set moved its bullet last into slot i: parts of i go, parts of last follow.</summary>
    void ParentRemoved(int i, int last) {
        for (int k = bullets.count - 1; k >= 0; k--) {
            if (parentIndex[k] == i) {
                bullets.remove(k);
            }
        }
        for (int k = 0; k < bullets.count; k++) {
            if (parentIndex[k] == last) parentIndex[k] = i;
        }
    }

    void OnPartDeath(int i) {
        if (nextPhaseOnDestroy[i] && parent is BulletEnnemyMover) {
            ((BulletEnnemyMover)parent).NextPhase(parentIndex[i]);
        }
    }

    protected override bool Immortal(int i) {
        return immortel[i] != 0;
    }

    public int AddBullet(int sprite, int parentIndex, float rayon, float angular, int immortel, bool nextPhaseOnDestroy) {
        Link();
        if (!parentLinked) {
            parentLinked = true;
            parent.bullets.onRemoved += ParentRemoved;
            if (life != null) life.onDeath += OnPartDeath;
        }
        int i = bullets.AddBullet(sprite, parent.bullets.bullets[parentIndex].center);
        bullets.Fit(ref this.parentIndex);
        bullets.Fit(ref this.immortel);
        bullets.Fit(ref this.rayon);
        bullets.Fit(ref this.angular);
        bullets.Fit(ref this.nextPhaseOnDestroy);
        this.parentIndex[i] = parentIndex;
        this.immortel[i] = immortel;
        this.rayon[i] = rayon;
        this.angular[i] = angular;
        this.nextPhaseOnDestroy[i] = nextPhaseOnDestroy;
        Place(i);
        return i;
    }

    /// <summary>rayon is in parent sizes, angular turns with the parent.</summary>
    void Place(int i) {
        Bullets.BulletData p = parent.bullets.bullets[parentIndex[i]];
        Bullets.BulletData d = bullets.bullets[i];
        float a = angular[i] + p.angular;
        d.center = p.center + new Vector2(Mathf.Cos(a) * bullets.rewidth, Mathf.Sin(a)) * (rayon[i] * p.size);
        d.angular = p.angular;
    }

    void Update() {
        Link();
        for (int i = 0; i < bullets.count; i++) {
            Place(i);
        }
        Refresh();
    }
}
