using UnityEngine;

/// <summary>
/// The ship's hit circle (Player.HitboxSize), on a child of its Player. Each frame it tests the
/// enemies, their laser beams and enemy shots: a touch destroys the ship unless invulnerable. Bonuses it touches are
/// handed to the Player and removed. Nothing is tested while the game clock is held.
/// </summary>
public class PlayerHitBox : MonoBehaviour {
    public bool invulnerable;

    Player player_;
    Player player {
        get {
            if (player_ == null) player_ = GetComponentInParent<Player>();
            return player_;
        }
    }

    void Update() {
        Player p = player;
        if (p.dead || p.garage || p.demo || p.papierAMusique.paused || PapierAMusique.truePause)
            return;
        Vector2 c = p.center01;
        float r = Player.HitboxSize;
        ConfigIngame config = ConfigIngame.I;

        if (!invulnerable) {
            foreach (ConfigIngame.BulletSEnnemyConfig e in config.all_ennemys_config) {
                LaserBullet laser = e.bm.GetComponent<LaserBullet>();
                if (touches(e.bm.bullets, c, r) || (laser != null && laser.Touch(c, r))) {
                    p.Destroyed();
                    return;
                }
            }
            foreach (ConfigIngame.BulletSpawnerConfig s in config.ennemyBulletSpawnConfig) {
                if (touches(s.bm.bullets, c, r)) {
                    p.Destroyed();
                    return;
                }
            }
        }

        Bullets bonus = config.bonusMover.bullets;
        BonusSpawner items = bonus.GetComponent<BonusSpawner>();
        for (int i = bonus.count - 1; i >= 0; i--) {
            Bullets.BulletData b = bonus.bullets[i];
            if (bonus.hit(c, r, b.center, bonus.s[b.sprite].contentSize * b.size)) {
                IBonusItem item = items.bonus[i];
                bonus.remove(i);
                p.Bonus(item);
            }
        }
    }

    static bool touches(Bullets set, Vector2 c, float r) {
        for (int i = set.count - 1; i >= 0; i--) {
            Bullets.BulletData b = set.bullets[i];
            if (set.hit(c, r, b.center, set.s[b.sprite].contentSize * b.size))
                return true;
        }
        return false;
    }
}
