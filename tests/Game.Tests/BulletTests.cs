using System.Collections.Generic;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A hand-built board: the player's shots (with their Killer), bullet-shaped enemies, curve
/// enemies, the enemy shots, the score, and a current ship.
/// </summary>
class Board {
    public const float Frame = 1f / 32f;
    public ConfigIngame cfg;
    public Bullets shots, enemies, curveEnemies, enemyShots;
    public BulletMoverDirection shotMover, enemyMover, enemyShotMover;
    public BulletEnnemyMover curveMover;
    public BulletLife life, curveLife;

    static Bullets Set(string name, Transform parent, Bullets.Kind kind, float size, PapierAMusique.Mode mode) {
        Bullets b = SceneKit.Ui<Bullets>(name, parent);
        BulletSprite sp = ScriptableObject.CreateInstance<BulletSprite>();
        sp.size = size;
        sp.contentSize = 1;
        sp.color = new Color[] { Color.white };
        b.s = new[] { sp };
        b.kind = kind;
        b.mode = mode;
        b.lockedRewidth = true;
        return b;
    }

    public Board() {
        TestWorld.Fresh();
        PapierAMusique.truePause = false;
        // The clocks live before the scene, as in the game: they step first in each frame.
        for (int m = 0; m < 4; m++) PapierAMusique.I((PapierAMusique.Mode)m);
        GameObject root = SceneKit.Root("Board");
        cfg = root.AddComponent<ConfigIngame>();
        root.AddComponent<GlobalWeapons>();
        GameLib lib = root.AddComponent<GameLib>();
        lib.l_weapons.Add(new GameLib.WeaponEntry());
        cfg.particules_shoot = SceneKit.Ui<Particule>("shootFx", root.transform);
        cfg.particules_hitbox = SceneKit.Ui<Particule>("hitboxFx", root.transform);
        cfg.particules_impactLaser = SceneKit.Ui<Particule>("laserFx", root.transform);

        shots = Set("Shots", root.transform, Bullets.Kind.PlayerShots, 0.01f, PapierAMusique.Mode.Normal);
        shotMover = shots.gameObject.AddComponent<BulletMoverDirection>();
        var damage = shots.gameObject.AddComponent<BulletDamageMover>();
        Killer killer = shots.gameObject.AddComponent<Killer>();
        killer.toKill = shotMover;
        killer.toKillDamage = damage;
        killer.diekiller = true;

        enemies = Set("Enemies", root.transform, Bullets.Kind.Ennemies, 0.05f, PapierAMusique.Mode.Freezable);
        enemyMover = enemies.gameObject.AddComponent<BulletMoverDirection>();
        life = enemies.gameObject.AddComponent<BulletLife>();
        curveEnemies = Set("CurveEnemies", root.transform, Bullets.Kind.Ennemies, 0.05f, PapierAMusique.Mode.Freezable);
        curveMover = curveEnemies.gameObject.AddComponent<BulletEnnemyMover>();
        curveLife = curveEnemies.gameObject.AddComponent<BulletLife>();
        cfg.all_ennemys_config.Add(new ConfigIngame.BulletSEnnemyConfig { bm = enemyMover, bl = life });
        cfg.all_ennemys_config.Add(new ConfigIngame.BulletSEnnemyConfig { bm = curveMover, bl = curveLife });

        enemyShots = Set("EnemyShots", root.transform, Bullets.Kind.EnnemyShots, 0.01f, PapierAMusique.Mode.Freezable);
        enemyShotMover = enemyShots.gameObject.AddComponent<BulletMoverDirection>();
        cfg.ennemyBulletSpawnConfig = new[] { new ConfigIngame.BulletSpawnerConfig { bm = enemyShotMover } };

        Score score = SceneKit.Ui<Score>("Score", root.transform);
        score.txt_score = SceneKit.Ui("score", score.transform, typeof(Text), typeof(TextNumbers)).GetComponent<TextNumbers>();
        score.txt_multiplicator = SceneKit.Ui("multi", score.transform, typeof(Text), typeof(TextNumbers)).GetComponent<TextNumbers>();
        root.SetActive(true);

        GameObject ship = SceneKit.Ui("Ship", null);
        ship.SetActive(false);
        Player.Current = ship.AddComponent<Player>();
        Score.score = 0;
        PlayerStats.NewGame();
    }

    public void Frames(int n) {
        for (int i = 0; i < n; i++) Engine.Step(Frame);
        Assert.Null(Engine.lastException); // a script error would only be logged
    }

    public static EnnemyParam Enemy(int lifePoints, int score) {
        EnnemyParam p = ScriptableObject.CreateInstance<EnnemyParam>();
        p.life = lifePoints;
        p.scoreIncrement = score;
        return p;
    }

    /// <summary>A bullet-shaped enemy standing at pos.</summary>
    public int AddEnemy(Vector2 pos, EnnemyParam p) {
        int i = enemyMover.AddBullet(0, Vector2.zero, pos, 0, 0, 0, 0, null, 0);
        life.AddBullet(i, p);
        return i;
    }

    public static BulletWeaponScriptable Step(int damage, float speed) {
        BulletWeaponScriptable w = ScriptableObject.CreateInstance<BulletWeaponScriptable>();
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
        typeof(SequenceScriptableObject<BulletWeaponScriptableROOT, IBulletWeaponScriptableROOT>)
            .GetField("length", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(seq, new[] { 1 });
        var w = ScriptableObject.CreateInstance<BulletWeaponMultiSeq>();
        w.sequences = new[] { seq };
        return w;
    }
}

public class BulletTests {
    [Fact]
    public void A_shot_that_reaches_an_enemy_damages_it_and_a_kill_raises_the_score() {
        var board = new Board();
        BulletWeaponScriptable gun = Board.Step(2, 1f);
        int target = board.AddEnemy(new Vector2(0.5f, 0.5f), Board.Enemy(3, 10));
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

    [Fact]
    public void The_quadtree_finds_exactly_the_bullets_in_an_area() {
        var board = new Board();
        // A 10 x 10 grid of small still bullets at 0.05, 0.15, ... 0.95.
        for (int x = 0; x < 10; x++)
            for (int y = 0; y < 10; y++)
                board.shotMover.AddBullet(0, Vector2.zero, new Vector2(0.05f + x * 0.1f, 0.05f + y * 0.1f), 0, 0, 0, 0, null, 0);
        board.shots.remove(0); // the bullet at (0.05, 0.05) goes; the last one takes its index
        board.Frames(1);

        // The centres found, in hundredths, sorted.
        List<int> Found(Rect area, int max = 128) {
            int[] res = new int[max];
            int n;
            board.shotMover.q.find(area, res, out n);
            var c = new List<int>();
            for (int k = 0; k < n; k++) {
                Vector2 p = board.shots.bullets[res[k]].center;
                c.Add(Mathf.RoundToInt(p.x * 100) * 1000 + Mathf.RoundToInt(p.y * 100));
            }
            c.Sort();
            return c;
        }

        Assert.Equal(new[] { 35065, 35075, 45065, 45075 }, Found(new Rect(0.3f, 0.6f, 0.2f, 0.2f)));
        // A bullet's box counts: an area that only grazes the edge of (0.95, 0.95) finds it.
        Assert.Equal(new[] { 95095 }, Found(new Rect(0.955f, 0.955f, 0.1f, 0.1f)));
        Assert.Empty(Found(new Rect(0.0f, 0.0f, 0.09f, 0.09f))); // the removed one
        Assert.Equal(99, Found(new Rect(0, 0, 1, 1)).Count);
        Assert.Equal(3, Found(new Rect(0, 0, 1, 1), 3).Count); // no more than the buffer holds
    }

    [Fact]
    public void An_enemy_follows_its_curve_and_fires_its_weapon() {
        var board = new Board();
        EnnemyParam enemy = Board.Enemy(5, 10);
        var wave = ScriptableObject.CreateInstance<EnnemyWaveWithCurve>();
        wave.ennemy = enemy;
        wave.dec = new[] { Vector2.zero };
        var curve = ScriptableObject.CreateInstance<WaveCurve>();
        curve.points = new[] { new Vector2(0.2f, 0.8f), new Vector2(0.8f, 0.8f) };
        var phase = new EnnemyWaveWithCurve.Phase();
        phase.curve = curve;
        phase.speed = 0.3f; // 2 s to cross: 51 ticks
        phase.Weapons = Board.Weapon(Board.Step(1, 0.35f));
        phase.dt_shot = PapierAMusique.TimeUnit.Noire; // a volley every 4 ticks
        phase.munitions = 3;
        wave.phases = new[] { phase };

        int i = board.curveMover.AddBullet(0, curve[0], 0, wave, true, Vector2.zero, 0, 0, phase.munitions, 0, 0);
        board.curveLife.AddBullet(i, enemy);

        board.Frames(32); // 1 s: halfway along
        Vector2 c = board.curveEnemies.bullets[0].center;
        Assert.Equal(0.5f, c.x, 3);
        Assert.Equal(0.8f, c.y, 3);
        // Three volleys, then out of ammunition; the shots go down from where it was.
        Assert.Equal(3, board.enemyShots.count);
        for (int k = 0; k < 3; k++) {
            Assert.True(board.enemyShots.bullets[k].center.y < 0.8f);
            Assert.Equal(0f, board.enemyShotMover.directions[k].x, 4);
        }
        Assert.InRange(board.enemyShots.bullets[0].center.x, 0.2f, 0.25f); // the first left near the start

        // The curve's speed stops with its clock.
        PapierAMusique.I(PapierAMusique.Mode.Freezable).Freeze();
        board.Frames(16);
        Assert.Equal(0.5f, board.curveEnemies.bullets[0].center.x, 3);

        // At the end of its last phase it leaves the set.
        board.Frames(96 + 40);
        Assert.Equal(0, board.curveEnemies.count);
        Assert.Equal(0L, Score.score);
    }

    [Fact]
    public void A_bomb_damages_once_the_enemies_inside_its_area_only() {
        var board = new Board();
        Vector2 center = new Vector2(0.5f, 0.5f);
        int near = board.AddEnemy(center + new Vector2(0.1f, 0), Board.Enemy(5, 10));
        int edge = board.AddEnemy(center + new Vector2(0, -0.35f), Board.Enemy(5, 10));
        int far = board.AddEnemy(center + new Vector2(0, 0.45f), Board.Enemy(5, 10));
        board.AddEnemy(center + new Vector2(-0.2f, 0), Board.Enemy(2, 30)); // dies: index 3 goes

        GlobalWeapons.I.StartCoroutine(CollisionBehavior.BombOnEnnemies(PapierAMusique.Mode.Normal,
            ConfigIngame.I.all_ennemys_config, center, 2, 0.4f, 1f, AnimationCurve.Linear(0, 0, 1, 1)));
        board.Frames(4); // the blast has grown to 0.05 only
        Assert.Equal(5f, board.life.life[near]);
        board.Frames(52); // done, 1.75 s

        Assert.Equal(3, board.enemies.count);
        Assert.Equal(3f, board.life.life[near]);
        Assert.Equal(3f, board.life.life[edge]);
        Assert.Equal(5f, board.life.life[far]);
        Assert.Equal(30L, Score.score);
    }
}
