using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Area effects of the active items, run as coroutines. Each grows a disc around center on the clock
/// of mode: at t = elapsed × timeScale (0..1) its radius is range × progress(t).
/// </summary>
public static class CollisionBehavior {

    /// <summary>Damages once every enemy the disc reaches.</summary>
    public static IEnumerator BombOnEnnemies(PapierAMusique.Mode mode, List<ConfigIngame.BulletSEnnemyConfig> targets, Vector2 center, int damage, float range, float timeScale, AnimationCurve progress) {
        HashSet<Bullets.BulletData> done = new HashSet<Bullets.BulletData>();
        float start = PapierAMusique.I(mode).time;
        float t = 0;
        while (t < 1) {
            t = Mathf.Clamp01((PapierAMusique.I(mode).time - start) * timeScale);
            float r = range * progress.Evaluate(t);
            foreach (ConfigIngame.BulletSEnnemyConfig c in targets) {
                Bullets b = c.bm.bullets;
                for (int j = b.count - 1; j >= 0; j--) {
                    Bullets.BulletData d = b.bullets[j];
                    if (!done.Contains(d) && (d.center - center).magnitude < r) {
                        done.Add(d);
                        c.bm.HasBeenHit(j, damage);
                    }
                }
            }
            yield return null;
        }
    }

    /// <summary>Destroys up to maxCount shots the disc reaches; onProgress01 gets t each frame.</summary>
    public static IEnumerator MolotovOnBullets(PapierAMusique.Mode mode, BulletMoverDirection[] targets, Vector2 center, int maxCount, float range, float timeScale, AnimationCurve progress, Action<float> onProgress01 = null) {
        int destroyed = 0;
        float start = PapierAMusique.I(mode).time;
        float t = 0;
        while (t < 1) {
            t = Mathf.Clamp01((PapierAMusique.I(mode).time - start) * timeScale);
            float r = range * progress.Evaluate(t);
            foreach (BulletMoverDirection bm in targets) {
                for (int j = bm.bullets.count - 1; j >= 0 && destroyed < maxCount; j--) {
                    if ((bm.bullets.bullets[j].center - center).magnitude < r) {
                        bm.HasBeenHit(j, 0, BulletMoverInfo.HitStatus.Destroyed);
                        destroyed++;
                    }
                }
            }
            if (onProgress01 != null) onProgress01(t);
            yield return null;
        }
    }

    /// <summary>
    /// Burns the enemies inside the disc: damage per second while they stay in. onHit(configIndex,
    /// bulletIndex) is called for each burning enemy before its damage.
    /// </summary>
    public static IEnumerator MolotovOnEnnemies(PapierAMusique.Mode mode, List<ConfigIngame.BulletSEnnemyConfig> targets, Vector2 center, int damage, float range, float timeScale, AnimationCurve progress, Action<int, int> onHit) {
        float start = PapierAMusique.I(mode).time;
        float t = 0;
        while (t < 1) {
            t = Mathf.Clamp01((PapierAMusique.I(mode).time - start) * timeScale);
            float r = range * progress.Evaluate(t);
            float dt = PapierAMusique.I(mode).deltaTime;
            for (int k = 0; k < targets.Count; k++) {
                ConfigIngame.BulletSEnnemyConfig c = targets[k];
                Bullets b = c.bm.bullets;
                for (int j = b.count - 1; j >= 0; j--) {
                    if (c.bl.life[j] > 0 && (b.bullets[j].center - center).magnitude < r) {
                        if (onHit != null) onHit(k, j);
                        c.bm.HasBeenHit(j, damage * dt);
                    }
                }
            }
            yield return null;
        }
    }
}
