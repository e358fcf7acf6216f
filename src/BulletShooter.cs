/*
 * Gives each bullet slot of a Bullets set its own firing state in parallel arrays. Add fills these
 * arrays, and Removed shifts them whenever the set swaps its last bullet into a freed slot. The
 * first Add subscribes once to the set's removal event and to its clock ticks. Each tick then
 * walks the live bullets and tries to fire those whose delay has run out and whose ammunition and
 * life remain.
 */
using UnityEngine;

/// <summary>
/// Makes bullets of a set fire a weapon on the ticks of the set's clock, into the enemy shot sets:
/// after waitShot ticks, one shot per tick of the weapon's own rhythm, munitions times.
/// </summary>
public class BulletShooter : MonoBehaviour {
    public Bullets b;
    Player.BulletShotData0<IWeapon>[] shots;
    int[] munitions, waitShot;
    BulletEnnemyMover.Direction[] direction;
    float[] angularShotDec;
    bool linked;
    BulletLife life;
    LaserBullet laser;

    /// <summary>
    /// The linked guard makes repeated Add calls subscribe only once, and OnDestroy unsubscribes
    /// only after this has run.
    /// </summary>
    void Link() {
        if (linked) return;
        linked = true;
        if (!b) b = GetComponent<Bullets>();
        life = b.GetComponent<BulletLife>();
        laser = b.GetComponent<LaserBullet>();
        b.onRemoved += Removed;
        b.papierAMusique.tickCallbacks += OnTick;
    }

    void OnDestroy() {
        if (!linked || !b) return;
        b.onRemoved -= Removed;
        if (b.papierAMusique) b.papierAMusique.tickCallbacks -= OnTick;
    }

    void Removed(int i, int last) {
        Bullets.MoveLast(shots, i, last);
        Bullets.MoveLast(munitions, i, last);
        Bullets.MoveLast(waitShot, i, last);
        Bullets.MoveLast(direction, i, last);
        Bullets.MoveLast(angularShotDec, i, last);
    }

    /// <summary>A silent bullet, or one with no weapon, never fires.</summary>
    public void Add(int i, IWeapon w, int munitions, int waitShot, BulletEnnemyMover.Direction dir, float angularShotDec, bool silent = false) {
        Link();
        // Grows every parallel array to the pool capacity first, so index i, already issued by the
        // set, is in range.
        b.Fit(ref shots);
        b.Fit(ref this.munitions);
        b.Fit(ref this.waitShot);
        b.Fit(ref direction);
        b.Fit(ref this.angularShotDec);
        Player.BulletShotData0<IWeapon> sd = null;
        if (w != null && !silent) {
            sd = new Player.BulletShotData0<IWeapon>();
            sd.seqs = w;
            sd.Reset(b.papierAMusique);
        }
        shots[i] = sd;
        this.munitions[i] = munitions;
        this.waitShot[i] = waitShot;
        direction[i] = dir;
        this.angularShotDec[i] = angularShotDec;
    }

    void OnTick(float lastTickTime) {
        b.Fit(ref shots);
        for (int i = b.count - 1; i >= 0; i--) {
            if (shots[i] == null || munitions[i] <= 0 || (life != null && life.life[i] <= 0)) continue;
            // waitShot counts whole ticks: with 2, the first two ticks only decrement it and the
            // first shot attempt comes on the third.
            if (waitShot[i] > 0) {
                waitShot[i]--;
                continue;
            }
            Bullets.BulletData d = b.bullets[i];
            float aim = BulletEnnemyMover.Aim(d, direction[i]) + angularShotDec[i];
            // Ammunition drops only when Tick returns true, so munitions 3 allows three reported
            // shots, after which the skip test above ignores the bullet.
            if (shots[i].Tick(d.center, aim, ConfigIngame.I.ennemyBulletSpawnConfig, 0, laser, i, d)) {
                munitions[i]--;
            }
        }
    }
}
