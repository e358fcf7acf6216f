using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game scene configuration: the bullet sets and their subsystems, the shared particle
/// layers, the level's difficulty and its seeded random. Its transform is the board.
/// </summary>
public class ConfigIngame : MonoBehaviour {
    static ConfigIngame i_;
    public static ConfigIngame I {
        get {
            if (!i_) i_ = FindObjectOfType<ConfigIngame>();
            return i_;
        }
    }

    /// <summary>The level is over: the ship flies off and GoodJob follows.</summary>
    public static bool levelEnded;

    /// <summary>Damage multiplier of an item level: mult^level. For example, level 2 at 1.1 gives 1.21.</summary>
    public static float GetScaleDamage(int level, float mult) {
        return Mathf.Pow(mult, level);
    }

    /// <summary>Where a weapon's shots go (by bulletsIndex): the mover, and optional life, bonus and shooter.</summary>
    [Serializable]
    public class BulletSpawnerConfig {
        public BulletMoverDirection bm;
        public BulletLife bl;
        public BonusSpawner bp;
        public BulletShooter bs;
    }

    /// <summary>A set of enemies: its mover and its life.</summary>
    [Serializable]
    public class BulletSEnnemyConfig {
        public BulletMover bm;
        public BulletLife bl;
    }

    /// <summary>
    /// Polygon collider of a blade sprite, in sprite sizes around its centre. Each path is a polygon
    /// given as a loop of indices (triangles) into its points p.
    /// </summary>
    [Serializable]
    public class BladeCollider {
        [Serializable]
        public class Path {
            public Vector2[] p;
            public int[] triangles;
        }
        /// <summary>The sprite the polygon was traced on; null means no polygon (circle test).</summary>
        public Sprite polyCol;
        public List<Path> pathes = new List<Path>();

        /// <summary>Distance from point to the blade at center, turned by angular and scaled by size; 0 inside.</summary>
        public float DistanceTo(Vector2 center, float angular, float size, Vector2 point) {
            Vector2 l = KillerBlade.Rotate(point - center, -angular) / size;
            float best = float.MaxValue;
            foreach (Path path in pathes) {
                int n = path.triangles.Length;
                bool inside = false;
                for (int k = 0; k < n; k++) {
                    Vector2 a = path.p[path.triangles[k]];
                    Vector2 b = path.p[path.triangles[(k + 1) % n]];
                    if ((a.y > l.y) != (b.y > l.y) && l.x < a.x + (l.y - a.y) / (b.y - a.y) * (b.x - a.x)) inside = !inside;
                    Vector2 ab = b - a;
                    float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(l - a, ab) / ab.sqrMagnitude) : 0;
                    best = Mathf.Min(best, (a + ab * t - l).magnitude);
                }
                if (inside) return 0;
            }
            return best * size;
        }
    }

    public List<BulletSEnnemyConfig> all_ennemys_config = new List<BulletSEnnemyConfig>();
    public BulletSpawnerConfig[] playersBulletSpawnConfig;
    public BulletSpawnerConfig[] ennemyBulletSpawnConfig;
    public BulletMoverDirection[] playersBulletMover;
    /// <summary>The falling bonuses (a BulletMoverDirection with a BonusSpawner holding the items).</summary>
    public BulletMover bonusMover;

    [Header("Particles")]
    public Particule particules;
    public Particule particules_shoot;
    public Particule particules_hitbox;
    public Particule particules_impactLaser;
    public Particule particules_playerExplosion;
    public Particule particules_ennemiesExplosion;
    public Particule particules_impact;
    public EmitParticles player_explosion;
    public EmitParticles impactFX;

    [Header("Gameplay")]
    public int maxBonusLevel = 4;
    public bool please_dont_shot;
    public float explosion_dammage = 10;
    public float player_bonus = 1;
    public BladeCollider[] BladesColliders = new BladeCollider[0];

    [Header("Interface")]
    public InGameButton[] inGameButtons = new InGameButton[0];
    public RawImage background;
    /// <summary>One background per world.</summary>
    public Texture[] planetBgs = new Texture[0];

    public int difficulty;
    public ILevel level;
    System.Random random = new System.Random(0);

    /// <summary>Restarts the level's random sequence.</summary>
    public void Reset(int seed) {
        random = new System.Random(seed);
    }

    /// <summary>Seeded random in 0..1.</summary>
    public float Random() {
        return (float)random.NextDouble();
    }

    /// <summary>The weapon for the current difficulty, else the base one; default when a has none.</summary>
    public T PickWeapons<T>(ArmedI<T> a) where T : IWeapon {
        if (a == null) return default(T);
        T w = a.WeaponsDifficulty(difficulty);
        return w != null ? w : a.Weapons;
    }

    public void OnLevelLoaded(ILevel level, int difficulty) {
        this.level = level;
        this.difficulty = difficulty;
    }

    /// <summary>Loads the renderers of the shared bursts.</summary>
    public void preload() {
        if (player_explosion != null) player_explosion.Preload(particules_playerExplosion);
        if (impactFX != null) impactFX.Preload(particules_impact);
    }

    public void InitBackgrounds() {
        if (background != null && planetBgs.Length > 0) {
            background.texture = planetBgs[Data.I.pref_lastWorld.val % planetBgs.Length];
        }
    }

    /// <summary>End of a run: enemies, enemy shots and bonuses are cleared.</summary>
    public void GameEnd() {
        foreach (BulletSEnnemyConfig c in all_ennemys_config) c.bm.bullets.CleanBullets();
        foreach (BulletSpawnerConfig c in ennemyBulletSpawnConfig) c.bm.bullets.CleanBullets();
        bonusMover.bullets.CleanBullets();
    }

    /// <summary>Re-measures the shown in-game buttons (an item button appears or goes with its ammo).</summary>
    public void UpdateInGameBtn() {
        foreach (InGameButton b in inGameButtons) {
            if (b.gameObject.activeInHierarchy) b.InitPos();
        }
    }
}
