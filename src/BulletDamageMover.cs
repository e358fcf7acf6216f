using UnityEngine;

/// <summary>
/// Damage of each shot of a set, filled by BulletMoverDirection.AddBullet.
/// </summary>
public class BulletDamageMover : MonoBehaviour {
    public Bullets b;
    public float[] damage;
    bool linked;

    void Link() {
        if (linked) return;
        linked = true;
        if (!b) b = GetComponent<Bullets>();
        b.onRemoved += Removed;
    }

    void OnDestroy() {
        if (linked && b) b.onRemoved -= Removed;
    }

    void Removed(int i, int last) {
        Bullets.MoveLast(damage, i, last);
    }

    public void Set(int i, float d) {
        Link();
        b.Fit(ref damage);
        damage[i] = d;
    }

    /// <summary>Damage of a shot at a power level: +50% per level. For example, 4 at level 2 gives 8.</summary>
    public static float Damage(int baseDamage, int level) {
        return baseDamage * (1f + 0.5f * level);
    }
}
