using UnityEngine;

/// <summary>
/// Bonus drops, per index of its set. On an enemy set it remembers each enemy's wave and, when the
/// enemy dies, rolls the wave's bonusRand and drops the first bonus won. On the bonus set
/// (ConfigIngame.I.bonusMover) it holds the item of each falling bonus, for the player's hitbox.
/// </summary>
public class BonusSpawner : MonoBehaviour {
    public Bullets b;
    /// <summary>Falling speed of dropped bonuses, in board heights per second.</summary>
    public float fallSpeed = 0.1f;
    /// <summary>On the bonus set: the item of each bonus bullet.</summary>
    public IBonusItem[] bonus;
    IEnnemyWave[] waves;
    bool linked;

    void Link() {
        if (linked) return;
        linked = true;
        if (!b) b = GetComponent<Bullets>();
        b.onRemoved += Removed;
        BulletLife life = b.GetComponent<BulletLife>();
        if (life != null) life.onDeath += OnDeath;
    }

    void OnDestroy() {
        if (!linked || !b) return;
        b.onRemoved -= Removed;
        BulletLife life = b.GetComponent<BulletLife>();
        if (life != null) life.onDeath -= OnDeath;
    }

    void Removed(int i, int last) {
        Bullets.MoveLast(waves, i, last);
        Bullets.MoveLast(bonus, i, last);
    }

    /// <summary>Enemy i of this set drops from wave's bonuses when it dies; wave may be null.</summary>
    public void AddBullet(int i, IEnnemyWave wave) {
        Link();
        b.Fit(ref waves);
        waves[i] = wave;
    }

    void OnDeath(int i) {
        IEnnemyWave w = waves[i];
        if (w == null) return;
        for (int k = 0; k < w.bonusesLength && k < w.bonusRand.Length; k++) {
            if (ConfigIngame.I.Random() < w.bonusRand[k]) {
                BonusSpawner holder = ConfigIngame.I.bonusMover.bullets.GetComponent<BonusSpawner>();
                holder.Drop(w.bonus(k), b.bullets[i].center);
                return;
            }
        }
    }

    /// <summary>Adds a falling bonus to this (bonus) set.</summary>
    public int Drop(IBonusItem item, Vector2 center) {
        Link();
        BulletMoverDirection bm = (BulletMoverDirection)ConfigIngame.I.bonusMover;
        int i = bm.AddBullet(item.sprite, new Vector2(0, -fallSpeed), center, 0, 0, 0, 0, null, 0);
        b.Fit(ref bonus);
        bonus[i] = item;
        return i;
    }
}
