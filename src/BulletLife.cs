using System;
using UnityEngine;

/// <summary>
/// Life of the enemies of a set. On death: explosion sound and particles, score, rage, kill count,
/// the death volley, the sub wave, then onDeath (bonuses, parts) and removal, or a BulletKeeper
/// delay first.
/// </summary>
public class BulletLife : MonoBehaviour {
    public Bullets b;
    /// <summary>Shatter effect for enemies with explosionDecoupe pieces.</summary>
    public EmitParticles explosion;
    /// <summary>≤ 0 means dead.</summary>
    public float[] life;
    /// <summary>Clock time of the last hit effect on each bullet.</summary>
    public float[] lastHitParticle;
    IEnnemyParam[] param;

    /// <summary>Raised with the index of an enemy that just died, before it is removed.</summary>
    public event Action<int> onDeath;

    bool linked;

    void Awake() {
        Link();
    }

    void Link() {
        if (linked) return;
        if (!b) b = GetComponent<Bullets>();
        if (!b) return;
        linked = true;
        b.onRemoved += Removed;
    }

    void OnDestroy() {
        if (linked && b) b.onRemoved -= Removed;
    }

    void Removed(int i, int last) {
        Bullets.MoveLast(life, i, last);
        Bullets.MoveLast(lastHitParticle, i, last);
        Bullets.MoveLast(param, i, last);
    }

    /// <summary>p may be null (a plain shot with one life point).</summary>
    public void AddBullet(int i, IEnnemyParam p) {
        Link();
        b.Fit(ref life);
        b.Fit(ref lastHitParticle);
        b.Fit(ref param);
        param[i] = p;
        life[i] = p != null ? p.life : 1;
        lastHitParticle[i] = float.MinValue;
    }

    public void Preload() {
        Particule p = ConfigIngame.I.particules_ennemiesExplosion;
        if (explosion != null) explosion.Preload(p);
        BulletSprite[] sp = b.s;
        for (int k = 0; k < sp.Length; k++) {
            if (sp[k] != null && sp[k].s != null) p.LoadRendererFor(sp[k].s);
        }
    }

    public void HasBeenHitImpact(int i) {
        lastHitParticle[i] = b.papierAMusique.time;
    }

    public BulletMoverInfo.HitStatus Damage(int i, float damage) {
        life[i] -= damage;
        if (life[i] > 0) {
            return BulletMoverInfo.HitStatus.Hit;
        }
        Die(i);
        return BulletMoverInfo.HitStatus.Destroyed;
    }

    void Die(int i) {
        life[i] = 0;
        IEnnemyParam p = param[i];
        Bullets.BulletData d = b.bullets[i];
        Vector2 center = d.center;
        if (p != null) {
            SoundEventManager.I.Play(p.explosionAudio);
            Particule fx = ConfigIngame.I.particules_ennemiesExplosion;
            float radius = b.s[d.sprite].contentSize * d.size;
            switch (p.ennemyType) {
                case EnnemyParam.EnnemyType.BossInsectoid:
                    RandomParticle.instance.Play("BossInsectoid", fx, center, radius);
                    SoundLibrary.instance.PlayInGameSound("BossExplosionInsect");
                    break;
                case EnnemyParam.EnnemyType.BossAsteroid:
                    RandomParticle.instance.Play("BossAsteroid", fx, center, radius);
                    SoundLibrary.instance.PlayInGameSound("BossExplosionNormal");
                    break;
                case EnnemyParam.EnnemyType.BossLaser:
                    RandomParticle.instance.Play("BossLaser", fx, center, radius);
                    SoundLibrary.instance.PlayInGameSound("BossExplosionNormal");
                    break;
                default:
                    if (explosion != null && p.explosionDecoupe > 0) {
                        Sprite sp = b.s[d.sprite].s;
                        explosion.Explosion(fx, sp, BulletSprite.computeapt(sp), center, d.size, p.explosionDecoupe);
                    }
                    break;
            }
            Score.I.AddScore(p.scoreIncrement);
            if (RagBar.I) RagBar.I.Bonus(p.ragIncrement);
            if (p.count_killed) PlayerStats.stats.killed++;
            // The death volley and a bullet-shaped sub wave leave from where the enemy was.
            if (p.ShootOnDestroy != null) {
                Player.BulletShotData0<IWeapon>.CircleShoot(p.ShootOnDestroy, ConfigIngame.I.ennemyBulletSpawnConfig[p.ShootOnDestroy_indexBullet],
                    0, center, d.angular - Mathf.PI / 2, 0);
            }
            IEnnemyWaveLikeBullet sub = p.sub_ennemy as IEnnemyWaveLikeBullet;
            if (sub != null) {
                for (int k = 0; k < sub.dec.Length; k++) {
                    int n = Player.BulletShotData0<IWeapon>.CircleShoot(sub.bulletShape, ConfigIngame.I.ennemyBulletSpawnConfig[sub.indice_spawn],
                        0, center + sub.dec[k], sub.angular, 0, sub.ennemy, sub);
                    if (sub.ennemy.count_killed) PlayerStats.stats.countEnnemySpawned += n;
                }
            }
        }
        if (onDeath != null) onDeath(i);
        // A handler may already have taken it out (a part whose parent left with its last phase).
        if (i >= b.count || b.bullets[i] != d) return;
        BulletKeeper keeper = b.GetComponent<BulletKeeper>();
        if (keeper == null || !keeper.Keep(i)) {
            b.remove(i);
        }
    }
}
