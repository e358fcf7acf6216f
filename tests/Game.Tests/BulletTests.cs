/*
 * Builds a small game scene by hand and runs the engine frame by frame to check shots hitting
 * enemies, the shot mover's quadtree, an enemy that flies a curve and fires, and a bomb.
 * BulletBoard's constructor makes the music clocks for the four modes before the scene. It then
 * adds the config, four bullet sets with their movers, the score texts and an inactive player
 * ship, sets Score.score to 0 and calls PlayerStats.NewGame. Tests place bullets through the
 * movers' AddBullet, advance time with Frames, then read counts, life and the static score. Since
 * that state is static and shared, each test builds a new board before anything else.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = PapierAMusique.Mode;

/// <summary>A hand-built board: shots and their Killer, two enemy sets, enemy shots, score, ship.</summary>
class BulletBoard {
    /// <summary>
    /// Length of one engine step: 32 steps make one second, so 10 frames are 0.3125 s and 56 frames
    /// are 1.75 s, the times the tests' comments give.
    /// </summary>
    public const float Frame = 1f / 32f;
    public ConfigIngame cfg;
    /// <summary>
    /// enemies and curveEnemies are both registered in cfg.all_ennemys_config; AddEnemy fills only
    /// enemies, while the curve test adds to curveEnemies itself.
    /// </summary>
    public Bullets shots, enemies, curveEnemies, enemyShots;
    public BulletMoverDirection shotMover, enemyMover, enemyShotMover;
    public BulletEnnemyMover curveMover;
    public BulletLife life, curveLife;

    /// <summary>
    /// Makes one bullet set under parent with a single white sprite of the given size; the board
    /// uses 0.01 for both shot sets and 0.05 for both enemy sets.
    /// </summary>
    static Bullets Set(string name, Transform parent, Bullets.Kind kind, float size, Mode mode) {
        Bullets b = SceneKit.Ui<Bullets>(name, parent);
        var sp = ScriptableObject.CreateInstance<BulletSprite>();
        sp.size = size;
        sp.contentSize = 1;
        sp.color = new Color[] { Color.white };
        b.s = new[] { sp };
        b.kind = kind;
        b.mode = mode;
        b.lockedRewidth = true;
        return b;
    }

    public BulletBoard() {
        TestWorld.Fresh();
        // The clocks live before the scene, as in the game: they step first in each frame.
        for (int m = 0; m < 4; m++) PapierAMusique.I((Mode)m);
        GameObject root = SceneKit.Root("Board");
        Transform rt = root.transform;
        cfg = root.AddComponent<ConfigIngame>();
        root.AddComponent<GlobalWeapons>();
        root.AddComponent<GameLib>().l_weapons.Add(new GameLib.WeaponEntry());
        cfg.particules_shoot = SceneKit.Ui<Particule>("shootFx", rt);
        cfg.particules_hitbox = SceneKit.Ui<Particule>("hitboxFx", rt);
        cfg.particules_impactLaser = SceneKit.Ui<Particule>("laserFx", rt);

        shots = Set("Shots", rt, Bullets.Kind.PlayerShots, 0.01f, Mode.Normal);
        shotMover = shots.gameObject.AddComponent<BulletMoverDirection>();
        var damage = shots.gameObject.AddComponent<BulletDamageMover>();
        // The Killer ties the shot mover to its damage mover; the first test shows that a shot
        // that hits is removed from the set.
        Killer k = shots.gameObject.AddComponent<Killer>();
        k.toKill = shotMover;
        k.toKillDamage = damage;
        k.diekiller = true;

        enemies = Set("Enemies", rt, Bullets.Kind.Ennemies, 0.05f, Mode.Freezable);
        enemyMover = enemies.gameObject.AddComponent<BulletMoverDirection>();
        life = enemies.gameObject.AddComponent<BulletLife>();
        curveEnemies = Set("CurveEnemies", rt, Bullets.Kind.Ennemies, 0.05f, Mode.Freezable);
        curveMover = curveEnemies.gameObject.AddComponent<BulletEnnemyMover>();
        curveLife = curveEnemies.gameObject.AddComponent<BulletLife>();
        // Each enemy set goes into this list with its own mover and BulletLife, so the bomb test,
        // which passes this list, reaches the enemies of both.
        cfg.all_ennemys_config.Add(new ConfigIngame.BulletSEnnemyConfig { bm = enemyMover, bl = life });
        cfg.all_ennemys_config.Add(new ConfigIngame.BulletSEnnemyConfig { bm = curveMover, bl = curveLife });

        enemyShots = Set("EnemyShots", rt, Bullets.Kind.EnnemyShots, 0.01f, Mode.Freezable);
        enemyShotMover = enemyShots.gameObject.AddComponent<BulletMoverDirection>();
        // The curve test's enemy fires through this single entry, which is why its shots are
        // counted in enemyShots.
        cfg.ennemyBulletSpawnConfig = new[] { new ConfigIngame.BulletSpawnerConfig { bm = enemyShotMover } };

        Score score = SceneKit.Ui<Score>("Score", rt);
        // The first test reads the shown score through the Text on txt_score, so each TextNumbers
        // object is made together with a Text.
        score.txt_score = SceneKit.Ui("score", score.transform, typeof(Text), typeof(TextNumbers)).GetComponent<TextNumbers>();
        score.txt_multiplicator = SceneKit.Ui("multi", score.transform, typeof(Text), typeof(TextNumbers)).GetComponent<TextNumbers>();
        root.SetActive(true);

        GameObject ship = SceneKit.Ui("Ship", null);
        ship.SetActive(false);
        // Player.Current, Score.score and the stats are static, so they are set again for every
        // new board.
        Player.Current = ship.AddComponent<Player>();
        Score.score = 0;
        PlayerStats.NewGame();
    }

    /// <summary>
    /// Steps the engine n times by Frame; the exception check runs once, after the last step.
    /// </summary>
    public void Frames(int n) {
        for (int i = 0; i < n; i++) Engine.Step(Frame);
        Assert.Null(Engine.lastException); // a script error would only be logged
    }

    /// <summary>
    /// Life and the score a kill adds: in the first test life 3 takes hits of 2, 3 to 1, then the
    /// second hit kills and adds 10.
    /// </summary>
    public static EnnemyParam Enemy(int lifePoints, int score) {
        var p = ScriptableObject.CreateInstance<EnnemyParam>();
        p.life = lifePoints;
        p.scoreIncrement = score;
        return p;
    }

    /// <summary>
    /// Adds a still enemy (zero direction) at pos and gives its BulletLife entry the same index, so
    /// life.life[i] is its life; that index can change when another enemy is removed, since a
    /// removal moves the last bullet into the freed slot.
    /// </summary>
    public int AddEnemy(Vector2 pos, EnnemyParam p) {
        int i = enemyMover.AddBullet(0, Vector2.zero, pos, 0, 0, 0, 0, null, 0);
        life.AddBullet(i, p);
        return i;
    }

    /// <summary>
    /// One weapon step every double croche with no spawn or effect offsets; the first test has its
    /// shots carry it and deal 2 per hit, and in the curve test its speed makes shots move at 0.35.
    /// </summary>
    public static BulletWeaponScriptable Step(int damage, float speed) {
        var w = ScriptableObject.CreateInstance<BulletWeaponScriptable>();
        w.deltaTime = PapierAMusique.TimeUnit.DoubleCroche;
        w.spawns = new Vector2[0];
        w.fxPosition = new Vector2[0];
        w.damage = damage;
        w.speedBullet = speed;
        return w;
    }

    /// <summary>A weapon of one track that repeats one step.</summary>
    public static BulletWeaponMultiSeq Weapon(BulletWeaponScriptable step) {
        var seq = ScriptableObject.CreateInstance<BulletWeaponSeqScriptable>();
        seq.items = new BulletWeaponScriptableROOT[] { step };
        // The length field is non-public in the generic base, so it is set by reflection to one
        // item for the one track; if the field were renamed, GetField would return null and
        // SetValue would throw NullReferenceException.
        typeof(SequenceScriptableObject<BulletWeaponScriptableROOT, IBulletWeaponScriptableROOT>)
            .GetField("length", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(seq, new[] { 1 });
        var w = ScriptableObject.CreateInstance<BulletWeaponMultiSeq>();
        w.sequences = new[] { seq };
        return w;
    }
}

/// <summary>
/// Treats vectors within 1e-4 as equal; GetHashCode returns 0 for every vector, so two vectors it
/// calls equal never hash differently.
/// </summary>
class Near : IEqualityComparer<Vector2> {
    public bool Equals(Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-4f; }
    public int GetHashCode(Vector2 v) { return 0; }
}

public class BulletTests {
    /// <summary>
    /// Shots fly up at 1 per second: after 10 frames the shot from y 0.2 is near 0.2 + 10/32 ≈ 0.51
    /// and has hit, while the one from 0.1 is near 0.41. Four frames later it is near 0.54 and its
    /// hit kills. The shot at x 0.9 is near y 0.74 at 14 frames and near 1.99 after 54.
    /// </summary>
    [Fact]
    public void A_shot_that_reaches_an_enemy_damages_it_and_a_kill_raises_the_score() {
        var board = new BulletBoard();
        BulletWeaponScriptable gun = BulletBoard.Step(2, 1f);
        int target = board.AddEnemy(new Vector2(0.5f, 0.5f), BulletBoard.Enemy(3, 10));
        // Two shots under the enemy, one beside it; all fly up at 1 board height per second.
        board.shotMover.AddBullet(0, new Vector2(0, 1), new Vector2(0.5f, 0.2f), 0, 0, 0, 0, gun, 0);
        board.shotMover.AddBullet(0, new Vector2(0, 1), new Vector2(0.5f, 0.1f), 0, 0, 0, 0, gun, 0);
        board.shotMover.AddBullet(0, new Vector2(0, 1), new Vector2(0.9f, 0.3f), 0, 0, 0, 0, gun, 0);

        board.Frames(10); // 0.31 s: the first shot has arrived
        Assert.Equal(1f, board.life.life[target]);
        Assert.Equal(2, board.shots.count); // the shot that hit is gone
        Assert.Equal(0L, Score.score);

        board.Frames(4); // the second shot kills it
        Assert.Equal(0, board.enemies.count);
        Assert.Equal(10L, Score.score);
        Assert.Equal("10", Score.I.txt_score.GetComponent<Text>().text);
        Assert.Equal(1, PlayerStats.stats.killed);

        // The shot beside it flew on and left the board.
        Assert.Equal(1, board.shots.count);
        board.Frames(40);
        Assert.Equal(0, board.shots.count);
    }

    /// <summary>
    /// A 10 by 10 grid, less one bullet, is queried through the shot mover's quadtree after one
    /// frame, each result compared as a sorted list of coded centres.
    /// </summary>
    [Fact]
    public void The_quadtree_finds_exactly_the_bullets_in_an_area() {
        var board = new BulletBoard();
        // A 10 x 10 grid of small still bullets at 0.05, 0.15, ... 0.95.
        for (int x = 0; x < 10; x++)
            for (int y = 0; y < 10; y++)
                board.shotMover.AddBullet(0, Vector2.zero, new Vector2(0.05f + x * 0.1f, 0.05f + y * 0.1f), 0, 0, 0, 0, null, 0);
        board.shots.remove(0); // the bullet at (0.05, 0.05) goes; the last one takes its index
        board.Frames(1);

        // The centres found, in hundredths, sorted.
        List<int> Found(Rect area, int max = 128) {
            // find fills at most max entries of this buffer and gives their count in n, which is
            // why a buffer of 3 yields 3 on the whole board.
            int[] res = new int[max];
            int n;
            board.shotMover.q.find(area, res, out n);
            var c = new List<int>();
            for (int k = 0; k < n; k++) {
                Vector2 p = board.shots.bullets[res[k]].center;
                // Codes a centre as hundredths of x times 1000 plus hundredths of y, so (0.35,
                // 0.65) gives 35065; the sort below makes the tree's order irrelevant.
                c.Add(Mathf.RoundToInt(p.x * 100) * 1000 + Mathf.RoundToInt(p.y * 100));
            }
            c.Sort();
            return c;
        }

        // Covers x 0.3 to 0.5 and y 0.6 to 0.8, so it holds the centres at x 0.35, 0.45 and y
        // 0.65, 0.75; the 0.09 square below holds only (0.05, 0.05), and the whole board holds the
        // 99 left.
        Assert.Equal(new[] { 35065, 35075, 45065, 45075 }, Found(new Rect(0.3f, 0.6f, 0.2f, 0.2f)));
        // A bullet's box counts: an area that only grazes the edge of (0.95, 0.95) finds it.
        Assert.Equal(new[] { 95095 }, Found(new Rect(0.955f, 0.955f, 0.1f, 0.1f)));
        Assert.Empty(Found(new Rect(0.0f, 0.0f, 0.09f, 0.09f))); // the removed one
        Assert.Equal(99, Found(new Rect(0, 0, 1, 1)).Count);
        Assert.Equal(3, Found(new Rect(0, 0, 1, 1), 3).Count); // no more than the buffer holds
    }

    /// <summary>
    /// The curve is 0.6 long and the phase speed 0.3, so the crossing takes 2 s, 64 frames; 32
    /// frames put the enemy halfway at (0.5, 0.8), and the 72 frames in all run past the end, where
    /// it leaves without a kill, so the score stays 0.
    /// </summary>
    [Fact]
    public void An_enemy_follows_its_curve_and_fires_its_weapon() {
        var board = new BulletBoard();
        EnnemyParam enemy = BulletBoard.Enemy(5, 10);
        var wave = ScriptableObject.CreateInstance<EnnemyWaveWithCurve>();
        wave.ennemy = enemy;
        wave.dec = new[] { Vector2.zero };
        var curve = ScriptableObject.CreateInstance<WaveCurve>();
        curve.points = new[] { new Vector2(0.2f, 0.8f), new Vector2(0.8f, 0.8f) };
        var phase = new EnnemyWaveWithCurve.Phase();
        phase.curve = curve;
        phase.speed = 0.3f; // 2 s to cross: 51 ticks
        phase.Weapons = BulletBoard.Weapon(BulletBoard.Step(1, 0.35f));
        phase.dt_shot = PapierAMusique.TimeUnit.Noire; // a volley every 4 ticks
        phase.munitions = 3;
        wave.phases = new[] { phase };

        // Starts the enemy at the curve's first point with the phase's 3 munitions; curveLife then
        // gets the index this returns.
        int i = board.curveMover.AddBullet(0, curve[0], 0, wave, true, Vector2.zero, 0, 0, phase.munitions, 0, 0);
        board.curveLife.AddBullet(i, enemy);

        board.Frames(32); // 1 s: halfway along
        Vector2 c = board.curveEnemies.bullets[0].center;
        Assert.Equal(0.5f, c.x, 3);
        Assert.Equal(0.8f, c.y, 3);
        // Three volleys, then out of ammunition; the shots go down from where it was.
        Assert.Equal(3, board.enemyShots.count);
        // Only the three shots counted above are checked; each must move straight down at the
        // step's speed 0.35, compared within 1e-4 by Near.
        Assert.All(board.enemyShotMover.directions.Take(3), v => Assert.Equal(new Vector2(0, -0.35f), v, new Near()));
        Assert.InRange(board.enemyShots.bullets[0].center.x, 0.2f, 0.25f); // the first left near the start

        // At the end of its last phase (51 ticks) it leaves the set.
        board.Frames(40);
        Assert.Equal(0, board.curveEnemies.count);
        Assert.Equal(0L, Score.score);
    }

    /// <summary>
    /// The bomb centred at (0.5, 0.5) grows on a linear curve: 0.05 after 4 frames matches a reach
    /// of 0.4 over 1 s, 0.4 × 0.125. At its full size it has reached the enemies at 0.1, 0.2 and
    /// 0.35 but not the one at 0.45. Each one reached loses 2 only once, so 5 becomes 3, and the
    /// one with life 2 dies and adds 30.
    /// </summary>
    [Fact]
    public void A_bomb_damages_once_the_enemies_inside_its_area_only() {
        var board = new BulletBoard();
        Vector2 center = new Vector2(0.5f, 0.5f);
        int near = board.AddEnemy(center + new Vector2(0.1f, 0), BulletBoard.Enemy(5, 10));
        int edge = board.AddEnemy(center + new Vector2(0, -0.35f), BulletBoard.Enemy(5, 10));
        int far = board.AddEnemy(center + new Vector2(0, 0.45f), BulletBoard.Enemy(5, 10));
        // Added last, so its removal moves no other enemy, and near, edge and far keep indices 0
        // to 2.
        board.AddEnemy(center + new Vector2(-0.2f, 0), BulletBoard.Enemy(2, 30)); // dies: index 3 goes

        // The bomb runs as a coroutine on the GlobalWeapons the board added, so it advances as
        // Frames steps the engine.
        GlobalWeapons.I.StartCoroutine(CollisionBehavior.BombOnEnnemies(Mode.Normal,
            ConfigIngame.I.all_ennemys_config, center, 2, 0.4f, 1f, AnimationCurve.Linear(0, 0, 1, 1)));
        board.Frames(4); // the blast has grown to 0.05 only
        Assert.Equal(5f, board.life.life[near]);
        board.Frames(52); // done, 1.75 s

        // Three are left because only the enemy with life 2 died, and the score is its 30 alone.
        Assert.Equal(3, board.enemies.count);
        Assert.Equal(3f, board.life.life[near]);
        Assert.Equal(3f, board.life.life[edge]);
        Assert.Equal(5f, board.life.life[far]);
        Assert.Equal(30L, Score.score);
    }
}
