using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using TU = PapierAMusique.TimeUnit;

namespace Host {
	/// <summary>
	/// The game's assets, as the editor's asset files would hold them, built as code: bullet sprite
	/// sets, ship and item weapons, enemies, waves, levels (exported to bytes and registered as
	/// Resources), bonuses, rewards, the sprite library and the sound library. Ensure builds them once
	/// per engine lifetime on DontDestroyOnLoad objects (GameLib, SpritesLib, SoundLibrary).
	///
	/// Conventions the InGame scene follows:
	/// - ConfigIngame.playersBulletSpawnConfig[PlayerShots] holds the player shots (sprites PlayerShotSprites);
	/// - ConfigIngame.ennemyBulletSpawnConfig[EnnemyShots] the enemy shots (EnnemyShotSprites) and
	///   [EnnemiesAsBullets] the enemies launched like bullets (EnnemySprites, with a BulletLife, a
	///   BonusSpawner and a BulletShooter, listed in all_ennemys_config);
	/// - the curve-wave enemy set (EnnemySprites) carries a LaserBullet (the boss fires a laser);
	/// - the bonus set uses BonusSprites (one sprite per BonusItem.BonusType).
	/// </summary>
	public static class Content {
		public const int PlayerShots = 0, EnnemyShots = 0, EnnemiesAsBullets = 1;
		/// <summary>The ship whose tiers are plasmaSize prefabs (GameLib.l_weapons[LaserShip].tiers is empty).</summary>
		public const int LaserShip = 2;
		/// <summary>The ship firing homing missiles (bulletsIndex 1) and the one throwing blades (bulletsIndex 2).</summary>
		public const int SeekerShip = 4, BladeShip = 5;
		/// <summary>Index of BombMissileItem in GlobalWeapons' item list (the missiles' launchActif).</summary>
		public const int BombMissileIndex = 6;

		static GameLib lib;

		/// <summary>Sprites of every player-shot set: 0 blue, 1 green, 2 red (explosive), 3 missile, 4 spike.</summary>
		public static BulletSprite[] PlayerShotSprites { get; private set; }
		/// <summary>Sprites of every enemy-shot set: 0 small, 1 big.</summary>
		public static BulletSprite[] EnnemyShotSprites { get; private set; }
		/// <summary>Sprites of every enemy set (Data.nb_ennemis): 0 drone, 1 fighter, 2 turret, 3 boss.</summary>
		public static BulletSprite[] EnnemySprites { get; private set; }
		/// <summary>Sprites of the bonus set, indexed by BonusItem.BonusType.</summary>
		public static BulletSprite[] BonusSprites { get; private set; }
		/// <summary>One bonus asset per BonusItem.BonusType.</summary>
		public static BonusItem[] Bonuses { get; private set; }
		/// <summary>The level assets (Data.nbLevels), the same as GameLib.levels_res.</summary>
		public static EnnemyWaveMultiSeq[] Levels { get; private set; }

		/// <summary>Weapons per tier (0..Data.maxTransfoItem) for BulletRainItem._weaponPerTier.</summary>
		public static BulletWeaponMultiSeq[] BulletRainWeapons { get; private set; }
		/// <summary>Weapons per tier for TurtleSpikeItem._weaponPerTier.</summary>
		public static BulletWeaponMultiSeq[] TurtleSpikeWeapons { get; private set; }
		/// <summary>Weapons per tier for BombMissileItem._weaponPerTier (missiles that explode through the item).</summary>
		public static BulletWeaponMultiSeq[] BombMissileWeapons { get; private set; }
		/// <summary>A small burst, for the EmitParticles fields (items' _particles, explosions).</summary>
		public static EmitParticles Burst { get; private set; }
		/// <summary>For RandomParticle._particles: the boss explosions "BossInsectoid", "BossAsteroid", "BossLaser".</summary>
		public static RandomParticleInfo[] BossParticles { get; private set; }

		public static string LevelPath(int i) { return "Levels/level" + i; }
		public static string SoundPath(string name) { return "Sounds/" + name; }

		public static void Ensure() {
			if (lib) return;
			BuildSprites();
			BuildBonuses();
			BuildItemWeapons();
			Burst = MakeBurst();
			BossParticles = new[] { BossBlast("BossInsectoid"), BossBlast("BossAsteroid"), BossBlast("BossLaser") };
			BuildGameLib();
			BuildSpritesLib();
			BuildSoundLibrary();
		}

		// ---------------------------------------------------------------- factories

		static T Asset<T>(string name) where T : ScriptableObject {
			T o = ScriptableObject.CreateInstance<T>();
			o.name = name;
			return o;
		}

		static BulletSprite Sprite(string name, Color c, float size) {
			BulletSprite b = Asset<BulletSprite>(name);
			b.achievment = "";
			b.s = SceneKit.BlankSprite;
			b.c = c;
			b.deco_c = c;
			b.size = size;
			b.contentSize = 0.5f;
			b.cullingSize = size;
			b.color = new Color[8];
			for (int i = 0; i < b.color.Length; i++) b.color[i] = Color.Lerp(c, Color.white, i / 8f);
			b.decorations = new List<BulletSprite.DecoData>();
			return b;
		}

		/// <summary>One volley step: n bullets spread over `spread` radians, fired every dt ticks.</summary>
		static BulletWeaponScriptable Shot(string name, BulletWeaponScriptable.Kind kind, BulletSprite[] set, int sprite, int n, float spread, float speed, int damage, TU dt) {
			BulletWeaponScriptable w = Asset<BulletWeaponScriptable>(name);
			w.kind = kind;
			w.bulletScriptName = "";
			w.spriteindice = sprite;
			w.bulletSprite = set[sprite];
			w.n = n;
			w.angular = spread;
			w.angularSprite0 = 0;
			w.speedBullet = speed;
			w.damage = damage;
			w.deltaTime = dt;
			w.spawns = new Vector2[0];
			w.fxPosition = new Vector2[0];
			w.sound = new RefAudioClip(SoundPath("Shot"));
			return w;
		}

		static BulletWeaponSeqScriptable Seq(BulletWeaponScriptableROOT[] steps, params int[] lengths) {
			BulletWeaponSeqScriptable s = Asset<BulletWeaponSeqScriptable>(steps[0].name + "Seq");
			s.items = steps;
			SetLength(s, lengths);
			return s;
		}

		static BulletWeaponMultiSeq Weapon(string name, params BulletWeaponSeqScriptable[] seqs) {
			BulletWeaponMultiSeq m = Asset<BulletWeaponMultiSeq>(name);
			m.sequences = seqs;
			return m;
		}

		/// <summary>A weapon of one track repeating one step.</summary>
		static BulletWeaponMultiSeq Weapon(BulletWeaponScriptable step) {
			return Weapon(step.name, Seq(new BulletWeaponScriptableROOT[] { step }, 1));
		}

		/// <summary>The run lengths are a private serialized field of the editor sequences.</summary>
		static void SetLength(object seq, int[] lengths) {
			for (Type t = seq.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField("length", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(seq, lengths); return; }
			}
		}

		static EnnemyParam Ennemy(string name, int sprite, int life, int score, EnnemyParam.EnnemyType type) {
			EnnemyParam e = Asset<EnnemyParam>(name);
			e.bulletScriptName = "";
			e.sprite = sprite;
			e.life = life;
			e.scoreIncrement = score;
			e.ennemyType = type;
			e.explosionAudio = new RefAudioClip(SoundPath("Explosion"));
			e.explosionDecoupe = 3;
			e.WeaponsDifficulty = new BulletWeaponMultiSeq[0];
			e.parts = new EnnemyParam.SubPart[0];
			return e;
		}

		static WaveCurve Curve(string name, params Vector2[] points) {
			WaveCurve c = Asset<WaveCurve>(name);
			c.points = points;
			return c;
		}

		static EnnemyWaveWithCurve.Phase Phase(WaveCurve curve, float speed) {
			EnnemyWaveWithCurve.Phase p = new EnnemyWaveWithCurve.Phase();
			p.curve = curve;
			p.speed = speed;
			p.WeaponsDifficulty = new BulletWeaponMultiSeq[0];
			p.dt_shot = TU.DoubleCroche;
			p.munitions = 1000;
			return p;
		}

		/// <summary>The fields every wave shares: offsets, shooting per difficulty (mask bit d), drops.</summary>
		static T Wave<T>(T w, EnnemyParam e, Vector2[] dec, TU between, int betweenN, int shotMask, TU after, int afterN) where T : EnnemyWave {
			w.ennemy = e;
			w.dec = dec;
			w.pauseBetween = between;
			w.pauseBetweenInt = betweenN;
			w.pauseAfter = after;
			w.pauseAfterInt = afterN;
			w.shotAllowed = new bool[dec.Length];
			w.shotAllowedMask = new int[dec.Length];
			for (int i = 0; i < dec.Length; i++) { w.shotAllowed[i] = true; w.shotAllowedMask[i] = shotMask; }
			w.bonuses = new BonusItem[] { Bonuses[(int)BonusItem.BonusType.PowerUp], Bonuses[(int)BonusItem.BonusType.Molotov], Bonuses[(int)BonusItem.BonusType.RagBar], Bonuses[(int)BonusItem.BonusType.Gift] };
			w.bonusRand = new float[] { 0.25f, 0.1f, 0.15f, 0.05f };
			w.editorColor = Color.white;
			return w;
		}

		static Vector2[] Same(int n) { return new Vector2[n]; }

		// ---------------------------------------------------------------- sprites, bonuses, items

		static void BuildSprites() {
			PlayerShotSprites = new BulletSprite[] {
				Sprite("ShotBlue", new Color(0.3f, 0.6f, 1f), 0.03f), Sprite("ShotGreen", Color.green, 0.03f),
				Sprite("ShotRed", Color.red, 0.04f), Sprite("Missile", new Color(1f, 0.6f, 0.2f), 0.05f),
				Sprite("Spike", Color.yellow, 0.03f) };
			EnnemyShotSprites = new BulletSprite[] { Sprite("EnnemyShot", Color.magenta, 0.025f), Sprite("EnnemyBigShot", Color.red, 0.05f) };
			EnnemySprites = new BulletSprite[] {
				Sprite("Drone", Color.gray, 0.08f), Sprite("Fighter", new Color(0.6f, 0.2f, 0.8f), 0.1f),
				Sprite("Turret", new Color(0.8f, 0.5f, 0.1f), 0.05f), Sprite("Boss", Color.red, 0.25f) };
			Array names = Enum.GetValues(typeof(BonusItem.BonusType));
			BonusSprites = new BulletSprite[names.Length];
			foreach (BonusItem.BonusType t in names) BonusSprites[(int)t] = Sprite("Bonus" + t, Color.cyan, 0.05f);
		}

		static void BuildBonuses() {
			Array types = Enum.GetValues(typeof(BonusItem.BonusType));
			Bonuses = new BonusItem[types.Length];
			foreach (BonusItem.BonusType t in types) {
				BonusItem b = Asset<BonusItem>("Bonus" + t);
				b.type = t;
				b.sprite = (int)t;
				b.param_f = t == BonusItem.BonusType.RagBar ? 0.25f : 1f;
				Bonuses[(int)t] = b;
			}
		}

		static void BuildItemWeapons() {
			int tiers = Data.maxTransfoItem + 1;
			BulletRainWeapons = new BulletWeaponMultiSeq[tiers];
			TurtleSpikeWeapons = new BulletWeaponMultiSeq[tiers];
			BombMissileWeapons = new BulletWeaponMultiSeq[tiers];
			for (int t = 0; t < tiers; t++) {
				BulletWeaponScriptable rain = Shot("BulletRain" + t, BulletWeaponScriptable.Kind.Active, PlayerShotSprites, 1, 3 + t, 1.2f, 1.2f, 15, TU.Croche);
				rain.randomshoot = true;
				BulletRainWeapons[t] = Weapon(rain);
				TurtleSpikeWeapons[t] = Weapon(Shot("TurtleSpike" + t, BulletWeaponScriptable.Kind.Active, PlayerShotSprites, 4, 8 + 4 * t, 2 * Mathf.PI, 0.6f, 10, TU.Noire));
				BulletWeaponScriptable missile = Shot("BombMissile" + t, BulletWeaponScriptable.Kind.Active, PlayerShotSprites, 3, 1 + t, 0.8f, 0.5f, 5, TU.Noire);
				missile.eventTime = 16;
				missile.launchActif = BombMissileIndex;
				BombMissileWeapons[t] = Weapon(missile);
			}
		}

		static EmitParticles MakeBurst() {
			EmitParticles e = Asset<EmitParticles>("Burst");
			var part = new EmitParticles.ParticulePart();
			part.s = SceneKit.BlankSprite;
			part.pt1 = new Particule.PT(null, new Vector2(0, 0), new Vector2(-0.01f, -0.01f), Color.white);
			part.pt2 = new Particule.PT(null, new Vector2(1, 0), new Vector2(0.01f, -0.01f), Color.white);
			part.pt3 = new Particule.PT(null, new Vector2(0.5f, 1), new Vector2(0, 0.01f), Color.white);
			var g = new EmitParticles.ParticulePartGroup();
			g.parts = new EmitParticles.ParticulePart[] { part };
			g.n = 4;
			g.RandomderivateRayon = 0.1f;
			g.alpha = AnimationCurve.Linear(0, 1, 1, 0);
			g.scale = AnimationCurve.Linear(0, 1, 1, 1);
			e.emitersGRP = new EmitParticles.ParticulePartGroup[] { g };
			return e;
		}

		/// <summary>Two bursts of Burst around the boss, over 1.5 s.</summary>
		static RandomParticleInfo BossBlast(string name) {
			RandomParticleInfo r = Asset<RandomParticleInfo>(name);
			r.name = name;
			r.duration = 1.5f;
			r.bursts = new RandomParticleInfo.Burst[2];
			for (int i = 0; i < 2; i++) {
				r.bursts[i] = new RandomParticleInfo.Burst {
					particles = Burst, minCount = 3, maxCount = 5, minMaxScale = new Vector2(0.5f, 1f), minMaxSpeed = new Vector2(1f, 2f),
					radiusRatio = 0.5f, time = i * 0.5f, globalScale = AnimationCurve.Linear(0, 1, 1, 1) };
			}
			return r;
		}

		// ---------------------------------------------------------------- ships

		/// <summary>
		/// Ship weapons, one entry per ship id, tiers 0..Data.maxTransfoItem: each tier adds to the
		/// same pattern. Ship 0 fires a spread, ship 1 alternates two steps on one track beside a
		/// side track, ship 2 is the laser ship, ship 3 fires explosive shells that burst, ship 4
		/// fires homing missiles (spawn config 1), ship 5 throws blades (spawn config 2, whose only
		/// sprite is the blade).
		/// </summary>
		static List<GameLib.WeaponEntry> Ships(GameObject prefabs) {
			string[] names = { "Falcon", "Hornet", "Lancer", "Mortar", "Seeker", "Blader" };
			var l = new List<GameLib.WeaponEntry>();
			var P = BulletWeaponScriptable.Kind.Player;
			for (int id = 0; id < Data.nbShips; id++) {
				var e = new GameLib.WeaponEntry();
				e.name = id < names.Length ? names[id] : "Ship" + id;
				e.ship = SceneKit.BlankSprite;
				e.sound = new RefAudioClip(SoundPath("Hit"));
				e.playSound = true;
				for (int t = 0; t <= Data.maxTransfoItem; t++) {
					if (id == LaserShip) {
						e.tiersLaser.Add(LaserPrefab(prefabs, t));
						continue;
					}
					BulletWeaponMultiSeq w;
					string n = e.name + t;
					if (id == SeekerShip) {
						BulletWeaponScriptable missile = Shot(n, P, PlayerShotSprites, 3, 2 + t, 1.2f, 0.6f, 15, TU.Blanche);
						missile.bulletsIndex = 1;
						e.tiers.Add(new Player.BulletShotData { seqs = Weapon(missile) });
						continue;
					}
					if (id == BladeShip) {
						BulletWeaponScriptable blade = Shot(n, P, PlayerShotSprites, 4, 2 + t, 0.6f, 0.5f, 12, TU.Noire);
						blade.bulletsIndex = 2;
						blade.spriteindice = 0;
						e.tiers.Add(new Player.BulletShotData { seqs = Weapon(blade) });
						continue;
					}
					switch (id % 4) {
						case 0:
							w = Weapon(Shot(n, P, PlayerShotSprites, 0, 3 + t, 0.5f, 1f, 10, TU.Noire));
							break;
						case 1:
							BulletWeaponScriptable front = Shot(n + "Front", P, PlayerShotSprites, 0, 1 + t, 0.2f, 1.1f, 10, TU.Croche);
							BulletWeaponScriptable wide = Shot(n + "Wide", P, PlayerShotSprites, 1, 2 + t, 0.8f, 0.9f, 8, TU.Croche);
							BulletWeaponScriptable side = Shot(n + "Side", P, PlayerShotSprites, 1, 2, 2.4f, 0.9f, 6, TU.Blanche);
							w = Weapon(n, Seq(new BulletWeaponScriptableROOT[] { front, wide }, 2, 1), Seq(new BulletWeaponScriptableROOT[] { side }, 1));
							break;
						default:
							BulletWeaponScriptable shell = Shot(n, P, PlayerShotSprites, 2, 1, 0f, 0.7f, 20, TU.Blanche);
							shell.eventTime = 12;
							shell.eventDestroy = true;
							shell.eventWeapon = Shot(n + "Burst", P, PlayerShotSprites, 0, 6 + 2 * t, 2 * Mathf.PI, 0.8f, 8, TU.Blanche);
							w = Weapon(shell);
							break;
					}
					e.tiers.Add(new Player.BulletShotData { seqs = w });
				}
				l.Add(e);
			}
			return l;
		}

		/// <summary>A laser prefab (plasmaSize with its line and tips), built inactive under prefabs.</summary>
		static GameObject LaserPrefab(GameObject prefabs, int tier) {
			GameObject go = SceneKit.Ui("Laser" + tier, prefabs.transform, typeof(plasmaSize));
			plasmaSize ps = go.GetComponent<plasmaSize>();
			ps.damage = 80 + 20 * tier;
			ps.me = (RectTransform)go.transform;
			ps.laserHolder = ps.me;
			ps.pL = SceneKit.Ui<plasmaLine>("pL", go.transform);
			ps.topFX = SceneKit.Ui("topFX", go.transform, typeof(UnityEngine.UI.Image), typeof(toplazer)).GetComponent<toplazer>();
			ps.botFX = SceneKit.Ui("botFX", go.transform, typeof(UnityEngine.UI.Image), typeof(toplazer)).GetComponent<toplazer>();
			ps.othersLasers = new plasmaSize[0];
			SceneKit.Fill(go);
			return go;
		}

		// ---------------------------------------------------------------- enemies, waves, levels

		class Cast {
			public EnnemyParam drone, rock, fighter, turret, boss;
			public WaveCurve cross, crossLow;
		}

		static Cast BuildCast() {
			var E = BulletWeaponScriptable.Kind.Ennemy;
			var c = new Cast();
			// Aimed down the enemy's facing; per difficulty: slow single, fan, bursting shell.
			BulletWeaponScriptable single = Shot("EnnemySingle", E, EnnemyShotSprites, 0, 1, 0f, 0.35f, 1, TU.Ronde);
			BulletWeaponScriptable fan = Shot("EnnemyFan", E, EnnemyShotSprites, 0, 3, 0.6f, 0.4f, 1, TU.Blanche);
			// Extreme: a shell that bursts into a ring after 20 ticks.
			BulletWeaponScriptable shell = Shot("EnnemyShell", E, EnnemyShotSprites, 1, 1, 0f, 0.3f, 1, TU.Ronde);
			shell.eventTime = 20;
			shell.eventDestroy = true;
			shell.eventWeapon = Shot("EnnemyShellBurst", E, EnnemyShotSprites, 0, 8, 2 * Mathf.PI, 0.3f, 1, TU.Ronde);
			BulletWeaponMultiSeq[] perDifficulty = { Weapon(single), Weapon(fan), Weapon(shell) };

			// Drones fire homing missiles (enemy spawn config 2) on Hard instead of the fan.
			BulletWeaponScriptable seeker = Shot("EnnemySeeker", E, EnnemyShotSprites, 0, 1, 0f, 0.3f, 1, TU.Ronde);
			seeker.bulletsIndex = 2;
			c.drone = Ennemy("Drone", 0, 20, 10, EnnemyParam.EnnemyType.Base);
			c.drone.WeaponsDifficulty = new[] { perDifficulty[0], Weapon(seeker), perDifficulty[2] };

			// Launched like bullets; no weapon.
			c.rock = Ennemy("Rock", 0, 10, 5, EnnemyParam.EnnemyType.None);

			// Fighter: a track of two shots then an animation switch; on death a ring of shots and
			// two rocks flying off upwards.
			c.fighter = Ennemy("Fighter", 1, 30, 25, EnnemyParam.EnnemyType.Insectoid);
			BulletWeaponAnimScriptable flash = Asset<BulletWeaponAnimScriptable>("FighterFlash");
			flash.deltaTime = TU.Blanche;
			flash.spawns = new Vector2[0];
			flash.animationIndex = 0;
			c.fighter.Weapons = Weapon("FighterGun", Seq(new BulletWeaponScriptableROOT[] { fan, flash }, 2, 1));
			c.fighter.ShootOnDestroy = Shot("FighterRing", E, EnnemyShotSprites, 0, 6, 2 * Mathf.PI, 0.3f, 1, TU.Noire);
			c.fighter.ShootOnDestroy_indexBullet = EnnemyShots;
			c.fighter.sub_ennemy = RockPair(c.rock);

			c.turret = Ennemy("Turret", 2, 30, 15, EnnemyParam.EnnemyType.Base);
			c.turret.count_killed = false; // parts go with the boss
			c.turret.WeaponsDifficulty = perDifficulty;

			// Boss: side fans, then a two-beam laser (aimed wide of the centre), then an animation switch.
			c.boss = Ennemy("Boss", 3, 600, 500, EnnemyParam.EnnemyType.BossInsectoid);
			BulletWeaponScriptable sideFan = Shot("BossSideFan", E, EnnemyShotSprites, 1, 2, 2f, 0.35f, 1, TU.Blanche);
			LaserScriptable laser = Asset<LaserScriptable>("BossLaser");
			laser.deltaTime = TU.Ronde;
			laser.spawns = new Vector2[] { new Vector2(-0.05f, 0), new Vector2(0.05f, 0) };
			laser.angulars = new float[] { -0.7f, 0.7f };
			laser.nHit = 2;
			laser.tempsCharge = 0.5f;
			laser.periode = 2f;
			laser.laserSize = 0.3f;
			BulletWeaponAnimScriptable roar = Asset<BulletWeaponAnimScriptable>("BossRoar");
			roar.deltaTime = TU.Blanche;
			roar.spawns = new Vector2[0];
			roar.animationIndex = 1;
			c.boss.Weapons = Weapon("BossGuns", Seq(new BulletWeaponScriptableROOT[] { sideFan, laser, roar }, 3, 1, 1));
			var parts = new EnnemyParam.SubPart[2];
			for (int i = 0; i < 2; i++) {
				parts[i] = new EnnemyParam.SubPart { p = c.turret, angular = i == 0 ? 0f : Mathf.PI, rayon = 0.6f, munitions = 1000, waitShot = 4 };
			}
			c.boss.parts = parts;

			// The path every crossing wave follows: in from the upper left, a dip over the middle of
			// the board (where the ship's shots go), out on the upper right.
			c.cross = Curve("Cross", new Vector2(-0.1f, 0.92f), new Vector2(0.5f, 0.72f), new Vector2(1.1f, 0.92f));
			c.crossLow = Curve("CrossLow", new Vector2(1.1f, 0.9f), new Vector2(0.5f, 0.66f), new Vector2(-0.1f, 0.9f));
			return c;
		}

		static EnnemyWaveLikeBullet RockPair(EnnemyParam rock) {
			EnnemyWaveLikeBullet w = Wave(Asset<EnnemyWaveLikeBullet>("RockPair"), rock, Same(1), TU.Croche, 0, 0, TU.Croche, 0);
			w.indice_spawn = EnnemiesAsBullets;
			w.angular = Mathf.PI / 2;
			w.bulletShape = Shot("RockPairShape", BulletWeaponScriptable.Kind.Ennemy, EnnemySprites, 0, 2, Mathf.PI, 0.3f, 0, TU.Noire);
			w.munitions = 0;
			return w;
		}

		/// <summary>Rocks launched from the left edge across the upper board.</summary>
		static EnnemyWaveLikeBullet Rocks(Cast c, int n, int preWait) {
			EnnemyWaveLikeBullet w = Wave(Asset<EnnemyWaveLikeBullet>("Rocks"), c.rock, new Vector2[n], TU.Noire, 2, 0, TU.Ronde, preWait);
			w.indice_spawn = EnnemiesAsBullets;
			w.origin = new Vector2(-0.05f, 0.8f);
			w.angular = 0;
			w.bulletShape = Shot("RockShape", BulletWeaponScriptable.Kind.Ennemy, EnnemySprites, 0, 1, 0f, 0.3f, 0, TU.Noire);
			return w;
		}

		/// <summary>n drones in single file along the crossing path; they shoot from Hard up (mask 6).</summary>
		static EnnemyWaveWithCurve Drones(Cast c, int n, int preWait) {
			EnnemyWaveWithCurve w = Wave(Asset<EnnemyWaveWithCurve>("Drones"), c.drone, Same(n), TU.Noire, 3, 6, TU.Ronde, preWait);
			EnnemyWaveWithCurve.Phase p = Phase(c.cross, 0.25f);
			p.dt_shot = TU.Noire;
			w.phases = new EnnemyWaveWithCurve.Phase[] { p };
			return w;
		}

		/// <summary>Fighters in pairs turning on a small circle, swaying by a direction curve.</summary>
		static EnnemyWaveWithCurve Fighters(Cast c, int n, int preWait) {
			EnnemyWaveWithCurve w = Wave(Asset<EnnemyWaveWithCurve>("Fighters"), c.fighter, Same(n), TU.Blanche, 2, 6, TU.Ronde, preWait);
			w.nPerCircle = 2;
			EnnemyWaveWithCurve.Phase p = Phase(c.crossLow, 0.2f);
			p.rayonCircleCurve = 0.04f;
			p.circle_speed = 0.5f;
			p.rotationType = EnnemyWaveWithCurve.RotateType.FollowTimeline;
			DirectionCurve d = Asset<DirectionCurve>("Sway");
			d.rotationSpeed = 2f;
			d.directions = new DirectionCurve.TimeLineDirection[] {
				new DirectionCurve.TimeLineDirection { time = 0, angular = -0.3f, angularSpeed = 1 },
				new DirectionCurve.TimeLineDirection { time = 0.3f, angular = 0.3f, angularSpeed = 1 } };
			p.directionCurve = d;
			w.phases = new EnnemyWaveWithCurve.Phase[] { p };
			return w;
		}

		/// <summary>The boss comes down, hovers over the middle, then leaves if still alive.</summary>
		static EnnemyWaveWithCurve Boss(Cast c, int preWait) {
			EnnemyWaveWithCurve w = Wave(Asset<EnnemyWaveWithCurve>("BossWave"), c.boss, Same(1), TU.Croche, 0, 7, TU.Ronde, preWait);
			EnnemyWaveWithCurve.Phase enter = Phase(Curve("BossEnter", new Vector2(0.5f, 1.2f), new Vector2(0.5f, 0.8f)), 0.25f);
			enter.immortel = true;
			EnnemyWaveWithCurve.Phase hover = Phase(Curve("BossHover", new Vector2(0.5f, 0.8f), new Vector2(0.45f, 0.82f), new Vector2(0.55f, 0.82f), new Vector2(0.5f, 0.8f)), 0.02f);
			hover.timeTransition = 0.3f;
			EnnemyWaveWithCurve.Phase leave = Phase(Curve("BossLeave", new Vector2(0.5f, 0.8f), new Vector2(0.5f, 1.4f)), 0.2f);
			w.phases = new EnnemyWaveWithCurve.Phase[] { enter, hover, leave };
			return w;
		}

		static MessageLevel Message(string text, bool boss) {
			MessageLevel m = Asset<MessageLevel>(boss ? "WarningBoss" : "Message");
			m.isWarningBoss = boss;
			m.Message = text;
			m.playSound = boss;
			m.sound = new RefAudioClip(SoundPath("WarningBoss"));
			return m;
		}

		/// <summary>
		/// Level i: drones, rocks and fighters, a few of each (about 15 s); the last level of each
		/// world ends with the boss after its warning instead of the fighters.
		/// </summary>
		static EnnemyWaveMultiSeq Level(Cast c, int i) {
			bool boss = i % Data.levelsPerWorld == Data.levelsPerWorld - 1;
			var waves = new List<EnnemyWaveRoot>();
			waves.Add(Drones(c, 3 + i % Data.levelsPerWorld, 1));
			if (i == 1) {
				// An announced rock storm, one rock every 0.3 s with no drops: firing into it passes the first combo milestone.
				waves.Add(Message("ROCK STORM", false));
				EnnemyWaveLikeBullet storm = Rocks(c, 32, 4);
				storm.bonusRand = new float[storm.bonuses.Length];
				waves.Add(storm);
			} else waves.Add(Rocks(c, 2, 4));
			if (boss) {
				waves.Add(Message("WARNING", true));
				waves.Add(Boss(c, 4));
			} else {
				waves.Add(Fighters(c, 1 + i % Data.levelsPerWorld, 4));
			}
			EnnemyWaveSeq seq = Asset<EnnemyWaveSeq>("Level" + i + "Seq");
			seq.items = waves.ToArray();
			int[] lengths = new int[waves.Count];
			for (int k = 0; k < lengths.Length; k++) lengths[k] = 1;
			SetLength(seq, lengths);

			EnnemyWaveMultiSeq level = Asset<EnnemyWaveMultiSeq>("Level" + i);
			level.sequences = new EnnemyWaveSeq[] { seq };
			level.countEnnemis = waves.Count;
			level.countLife = 3;
			level.numbers = new int[] { 1, 1 };
			level.bonusses = new BonusItem[] { Bonuses[(int)BonusItem.BonusType.PowerUp], Bonuses[(int)BonusItem.BonusType.Gift] };
			level.depth_difficulty = i;
			level.nextLevels = i + 1 < Data.nbLevels ? new int[] { i + 1 } : new int[0];
			return level;
		}

		// ---------------------------------------------------------------- libraries

		static void BuildGameLib() {
			GameObject go = new GameObject("GameLib");
			UnityEngine.Object.DontDestroyOnLoad(go);
			GameObject prefabs = SceneKit.Ui("Prefabs", go.transform);
			prefabs.SetActive(false);
			lib = go.AddComponent<GameLib>();
			lib.l_weapons = Ships(prefabs);

			Cast c = BuildCast();
			Levels = new EnnemyWaveMultiSeq[Data.nbLevels];
			lib.levels_flat_res = new GameLib.LevelRes[Data.nbLevels];
			lib.levelsname = new string[Data.nbLevels];
			for (int i = 0; i < Data.nbLevels; i++) {
				Levels[i] = Level(c, i);
				Resources.Register(LevelPath(i), new TextAsset(LevelExporter.Export(Levels[i])));
				lib.levels_flat_res[i] = new GameLib.LevelRes { res = LevelPath(i) };
				lib.levelsname[i] = (i / Data.levelsPerWorld + 1) + "-" + (i % Data.levelsPerWorld + 1);
			}
			lib.levels_res = Levels;
			lib.count_ennemys = EnnemySprites.Length;
			lib.res_sprites_ennemy = EnnemySprites;
			lib.scale = 1f;
			lib.IngameAspectRatio = 0.5625f;
			lib.IngameRewidth = 1f / 0.5625f;

			// Per difficulty: coins, a ship card, crystals (the table repeats for every level).
			var R = RouletteShop.ItemType.Coins;
			lib.levelRewards = new List<RouletteShop.ItemConfig>();
			for (int d = 0; d < Data.nbDifficulties; d++) {
				lib.levelRewards.Add(new RouletteShop.ItemConfig { itemType = R, itemAmount = 500 * (d + 1) });
				lib.levelRewards.Add(new RouletteShop.ItemConfig { itemType = RouletteShop.ItemType.Ship, itemID = (d + 1) % Data.nbShips, itemAmount = 2 + d, itemRarity = Data.GetShipRarity((d + 1) % Data.nbShips) });
				lib.levelRewards.Add(new RouletteShop.ItemConfig { itemType = RouletteShop.ItemType.Crystals, itemAmount = 10 * (d + 1) });
			}
		}

		static Sprite[] Blanks(int n) {
			Sprite[] r = new Sprite[n];
			for (int i = 0; i < n; i++) r[i] = SceneKit.BlankSprite;
			return r;
		}

		static void BuildSpritesLib() {
			GameObject go = new GameObject("SpritesLib");
			SpritesLib sl = go.AddComponent<SpritesLib>();
			sl.gaugeAnim = go.AddComponent<GaugeAnim>();
			sl.card_background = Blanks(11); // SelectCard indexes it by WeaponType+1, ShopItem by RouletteShop.ItemType (0..10)
			sl.card_bord = Blanks(4);
			sl.l_avatars = new SpritesLib.Avatars[Data.nbAvatars];
			for (int i = 0; i < Data.nbAvatars; i++) sl.l_avatars[i] = new SpritesLib.Avatars { rarity = i % 3, avatar = SceneKit.BlankSprite };
			string[] actifs = { "Molotov", "EMP", "MegaBomb", "MonoLaser", "BulletRain", "TurtleSpike", "BombMissile" };
			sl.activWeapons = new SpritesLib.Transfo[Data.nbActifs];
			for (int i = 0; i < Data.nbActifs; i++)
				sl.activWeapons[i] = new SpritesLib.Transfo { name = i < actifs.Length ? actifs[i] : "Actif" + i, rarity = i % 3, transfo = Blanks(Data.maxTransfoItem + 1) };
			sl.passivWeapons = Blanks(Data.nbPassifs);
			sl.coins = Blanks(3);
			sl.crystals = Blanks(3);
			sl.consommables = Blanks(Data.nbConso);
			sl.token = sl.exp = sl.locker = sl.randomConso = SceneKit.BlankSprite;
			sl.planetsNames = new string[(Data.nbLevels + Data.levelsPerWorld - 1) / Data.levelsPerWorld];
			string[] planets = { "Terra", "Ignis", "Glacies", "Umbra" };
			for (int i = 0; i < sl.planetsNames.Length; i++) sl.planetsNames[i] = i < planets.Length ? planets[i] : "Planet" + i;
			sl.rarityColor = new Color[] { Color.white, new Color(0.3f, 0.6f, 1f), new Color(0.7f, 0.3f, 1f) };
			sl.rarityBGColor = new Color[] { Color.gray, Color.blue, Color.magenta };
			sl.rarityTextColor = new Color[] { Color.black, Color.white, Color.white };
		}

		static RefAudioClip Clip(string name, float seconds) {
			Resources.Register(SoundPath(name), new AudioClip(name, seconds));
			return new RefAudioClip(SoundPath(name));
		}

		static void BuildSoundLibrary() {
			GameObject go = new GameObject("SoundLibrary");
			SoundLibrary s = go.AddComponent<SoundLibrary>();
			s.inGameMusic = Clip("InGameMusic", 120f);
			s.bossMusic = Clip("BossMusic", 90f);
			s.ambiance = Clip("Ambiance", 30f);
			s.gameOverMusic = Clip("GameOverMusic", 20f);
			s.goodJobMusic = Clip("GoodJobMusic", 20f);
			s.planetSelectorMusic = Clip("PlanetSelectorMusic", 60f);
			s.readyGo = Clip("ReadyGo", 2f);
			s.goodJobJingle = Clip("GoodJobJingle", 3f);
			string[] named = { "ShipArriving", "SwitchShip", "PlayerExplosion", "MegaBomb", "WingsStart", "EarnCollectible", "EarnMedal", "EarnTampon",
				"MessageScore", "MessagePowerUp", "BossExplosionInsect", "BossExplosionNormal" };
			s.sounds = new List<SoundLibrary.NamedSound>();
			foreach (string n in named) s.sounds.Add(new SoundLibrary.NamedSound { name = n, clip = Clip(n, 1.5f) });
			foreach (EnnemyParam.EnnemyType t in Enum.GetValues(typeof(EnnemyParam.EnnemyType)))
				s.sounds.Add(new SoundLibrary.NamedSound { name = "Scream" + t, clip = Clip("Scream" + t, 1f) });
			foreach (string n in new[] { "Shot", "Hit", "Explosion", "WarningBoss", "Click", "Locked" }) Clip(n, n == "WarningBoss" ? 2.5f : 0.3f);
		}
	}
}
