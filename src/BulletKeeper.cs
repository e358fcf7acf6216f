using UnityEngine;

/// <summary>
/// Keeps a dead enemy in its set for its keepAlive ticks (its explosion plays on it meanwhile)
/// before removing it. While kept, its life is 0, so hits and lasers ignore it.
/// </summary>
public class BulletKeeper : MonoBehaviour {
    public Bullets b;
    int[] keepAlive;
    bool[] dying;
    bool linked;

    void Link() {
        if (linked) return;
        linked = true;
        if (!b) b = GetComponent<Bullets>();
        b.onRemoved += Removed;
        b.papierAMusique.tickCallbacks += OnTick;
    }

    void OnDestroy() {
        if (!linked || !b) return;
        b.onRemoved -= Removed;
        if (b.papierAMusique) b.papierAMusique.tickCallbacks -= OnTick;
    }

    void Removed(int i, int last) {
        Bullets.MoveLast(keepAlive, i, last);
        Bullets.MoveLast(dying, i, last);
    }

    public void AddBullet(int i, IEnnemyParam p) {
        Link();
        b.Fit(ref keepAlive);
        b.Fit(ref dying);
        keepAlive[i] = p != null ? p.keepAlive : 0;
        dying[i] = false;
    }

    /// <summary>Called by BulletLife on a death: true when bullet i is kept for a while.</summary>
    public bool Keep(int i) {
        if (keepAlive == null || i >= keepAlive.Length || keepAlive[i] <= 0) return false;
        dying[i] = true;
        return true;
    }

    void OnTick(float lastTickTime) {
        b.Fit(ref keepAlive);
        b.Fit(ref dying);
        for (int i = b.count - 1; i >= 0; i--) {
            if (dying[i] && --keepAlive[i] <= 0) {
                b.remove(i);
            }
        }
    }
}
