/*
 * Loads the game's levels both as editor assets and as the flat classes read from exported bytes,
 * and checks that the two agree. Load takes a level's bytes from resources and parses them with
 * EnnemyWaveMultiSeqFlat over a NetStream. The Describe overloads turn a level into text through
 * interfaces that both sides implement, so any field lost or changed by the export shows up as a
 * string difference. The other tests check shared and looping references, how run lengths map
 * shots to items, wait and duration ticks, and weapon choice by difficulty. Every test calls
 * Engine.Reset and then Content.Ensure before it reads any level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The editor-side level format: the game's levels, exported by LevelExporter into the bytes the
/// game loads, read back through the Flat classes; sequences and per-difficulty weapons.
/// </summary>
public class LevelFormatTests {
	/// <summary>
	/// The resource named by levels_flat_res is read as a TextAsset, and its whole byte array, from
	/// offset 0 to its full length, feeds the flat reader.
	/// </summary>
	static EnnemyWaveMultiSeqFlat Load(int level) {
		byte[] b = Resources.Load<TextAsset>(GameLib.I.levels_flat_res[level].res).bytes;
		return new EnnemyWaveMultiSeqFlat(new WimpNet.NetStream(b, 0, b.Length));
	}

	[Fact]
	public void ExportedLevelsReadBackWithTheSameWavesEnemiesWeaponsAndLinks() {
		Engine.Reset();
		// Console.Error goes to a StringWriter so that the reader's error messages can be searched
		// after the loop. The finally block puts the old writer back even when an Assert.Equal
		// throws.
		TextWriter old = Console.Error;
		var log = new StringWriter();
		Console.SetError(log);
		try {
			Content.Ensure();
			// For each of the Data.nbLevels levels, the asset and its flat copy must give
			// identical Describe text, down to round-trip float formatting.
			for (int i = 0; i < Data.nbLevels; i++) {
				EnnemyWaveMultiSeq asset = (EnnemyWaveMultiSeq)GameLib.I.levels_res[i];
				EnnemyWaveMultiSeqFlat flat = Load(i);
				Assert.Equal(Describe(asset), Describe(flat));
			}
		} finally {
			Console.SetError(old);
		}
		// The log is read only after Console.Error has been restored, so it holds everything
		// written during every load.
		string errors = log.ToString();
		Assert.DoesNotContain("SERIALISATION FAILED", errors);
		Assert.DoesNotContain("BAD CHECKSUM", errors);
		Assert.DoesNotContain("invalid index", errors);

		// Links: one enemy object per table entry, shared by every reference.
		ISequence<IEnnemyWaveRoot> boss = Load(Data.levelsPerWorld - 1).sequences[0];
		// The last wave of the first sequence in level levelsPerWorld - 1 holds an enemy made of
		// two parts. Assert.Same proves that both parts point to one object, not to two equal
		// copies.
		IEnnemyParam bigOne = ((IEnnemyWave)boss[boss.count - 1]).ennemy;
		Assert.Equal(2, bigOne.partLength);
		Assert.Same(bigOne.part(0).p, bigOne.part(1).p);
		// These words come from the laser and anim branches of Describe for weapon items, so this
		// enemy's text includes at least one of each kind.
		Assert.Contains("laser", Describe(bigOne));
		Assert.Contains("anim", Describe(bigOne));
		ISequence<IEnnemyWaveRoot> first = Load(0).sequences[0];
		// In level 0, the sub enemy spawned by wave 2's enemy must be the same instance as the
		// enemy of wave 1.
		IEnnemyParam fighter = ((IEnnemyWave)first[2]).ennemy;
		Assert.Same(((IEnnemyWave)first[1]).ennemy, fighter.sub_ennemy.ennemy);
		// This is the first item of the first track of the difficulty-2 weapon of wave 0's enemy.
		// Its event fires on destroy with a weapon of 8 shots.
		IBulletWeaponScriptable shell = (IBulletWeaponScriptable)((IEnnemyWave)first[0]).ennemy.WeaponsDifficulty(2)[0].getItem(0);
		Assert.True(shell.eventDestroy);
		Assert.Equal(8, shell.eventWeapon.n);
	}

	[Fact]
	public void ALevelWhoseLinksLoopBackOrLeaveADifficultySlotEmptyExportsAndReadsBack() {
		Engine.Reset();
		Content.Ensure();
		// The wave, curve and enemy of level 0 are used only as templates. Every object changed
		// below is an Instantiate copy, so the loaded assets stay untouched.
		var source = (EnnemyWaveWithCurve)((EnnemyWaveMultiSeq)GameLib.I.levels_res[0]).sequences[0].items[0];
		var shot = UnityEngine.Object.Instantiate((BulletWeaponScriptable)GameLib.I.l_weapons[0].tiers[0].seqs.sequences[0].items[0]);
		// This makes a reference cycle: the shot's event weapon is the shot itself.
		shot.eventWeapon = shot; // a burst of the shot itself
		var shots = ScriptableObject.CreateInstance<BulletWeaponSeqScriptable>();
		shots.items = new BulletWeaponScriptableROOT[] { shot };
		var weapon = ScriptableObject.CreateInstance<BulletWeaponMultiSeq>();
		weapon.sequences = new[] { Once(shots) };
		EnnemyParam ennemy = UnityEngine.Object.Instantiate(source.ennemy);
		ennemy.Weapons = weapon;
		// A second cycle: the enemy's only part is the enemy itself.
		ennemy.parts = new[] { new EnnemyParam.SubPart { p = ennemy } }; // a part that is the enemy itself
		EnnemyWaveWithCurve wave = UnityEngine.Object.Instantiate(source);
		wave.ennemy = ennemy;
		// This is the only phase. Its one difficulty slot is left null to check that an empty slot
		// survives the export.
		wave.phases = new[] { new EnnemyWaveWithCurve.Phase { curve = source.phases[0].curve, speed = 0.25f, WeaponsDifficulty = new BulletWeaponMultiSeq[1] } };
		var level = UnityEngine.Object.Instantiate((EnnemyWaveMultiSeq)GameLib.I.levels_res[0]);
		var waves = ScriptableObject.CreateInstance<EnnemyWaveSeq>();
		waves.items = new EnnemyWaveRoot[] { wave };
		level.sequences = new[] { Once(waves) };

		// The bytes are read straight from the export result, not through resources. The flat side
		// must rebuild both cycles as the same instances and read the empty slot as null.
		byte[] b = LevelExporter.Export(level);
		IEnnemyWaveWithCurve flat = (IEnnemyWaveWithCurve)new EnnemyWaveMultiSeqFlat(new WimpNet.NetStream(b, 0, b.Length)).sequences[0][0];
		Assert.Same(flat.ennemy, flat.ennemy.part(0).p);
		var flatShot = (IBulletWeaponScriptable)flat.ennemy.Weapons[0].getItem(0);
		Assert.Same(flatShot, flatShot.eventWeapon);
		Assert.Null(flat.GetPhase(0).WeaponsDifficulty(0));
	}

	/// <summary>The sequence plays each of its items once (a run length of 1).</summary>
	static T Once<T>(T seq) where T : SequenceScriptableObjectEI {
		// The length field is looked up on the direct base type of the sequence's runtime type,
		// because a non-public instance field is only found on the type that declares it. The
		// array {1} gives a run length of 1.
		seq.GetType().BaseType.GetField("length", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(seq, new[] { 1 });
		return seq;
	}

	[Fact]
	public void ASequenceMapsShotsToItemsByItsRunLengthsAndAZeroRunIsAnError() {
		Engine.Reset();
		Content.Ensure();
		// Hornet's first track: front for 2 shots, wide for 1, then again.
		BulletWeaponMultiSeq w = GameLib.I.l_weapons[1].tiers[0].seqs;
		ISequence<IBulletWeaponScriptableROOT> track = w[0];
		IBulletWeaponScriptableROOT front = track.getItem(0), wide = track.getItem(1);
		// track[i] picks the item for shot i by walking the run lengths in a cycle, as in shots 0
		// and 1 giving front, shot 2 giving wide, then shots 3 to 5 repeating that.
		Assert.Equal(new[] { front, front, wide, front, front, wide }, Enumerable.Range(0, 6).Select(i => track[i]).ToArray());
		Assert.False(w.Error);

		var broken = ScriptableObject.CreateInstance<BulletWeaponSeqScriptable>();
		broken.items = new BulletWeaponScriptableROOT[] { (BulletWeaponScriptableROOT)front, (BulletWeaponScriptableROOT)wide };
		// The run lengths {2, 0} are set through the generic base type that declares the field. A
		// zero run makes error true.
		typeof(SequenceScriptableObject<BulletWeaponScriptableROOT, IBulletWeaponScriptableROOT>)
			.GetField("length", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.SetValue(broken, new[] { 2, 0 });
		Assert.True(broken.error);
	}

	[Fact]
	public void AWavesDurationAndWaitsCountTheTicksOfItsNoteValuesOnBothSides() {
		Engine.Reset();
		Content.Ensure();
		// Each note value has twice the ticks of the next shorter one.
		Assert.Equal(2 * (int)PapierAMusique.TimeUnit.DoubleCroche, (int)PapierAMusique.TimeUnit.Croche);
		Assert.Equal(2 * (int)PapierAMusique.TimeUnit.Croche, (int)PapierAMusique.TimeUnit.Noire);
		List<ISequence<IEnnemyWaveRoot>> asset = ((ILevel)GameLib.I.levels_res[0]).ConvertAll(s => s), flat = Load(0).ConvertAll(s => s);
		int waves = 0;
		for (int i = 0; i < asset.Count; i++)
			for (int j = 0; j < asset[i].ItemsLength; j++) {
				// The item at the same position on each side must have the same duration and the
				// same waits before and after.
				IEnnemyWaveRoot a = asset[i].getItem(j), f = flat[i].getItem(j);
				Assert.Equal(new[] { a.duration, a.ntickToWait, a.ntickToWaitAfter }, new[] { f.duration, f.ntickToWait, f.ntickToWaitAfter });
				var w = a as IEnnemyWave;
				// Items that are not enemy waves, such as level messages, always wait 12 ticks.
				if (w == null) { Assert.Equal(12, a.ntickToWait); continue; }
				// A wait is a note value's ticks times its count. For example, pauseBetween Croche
				// with pauseBetweenInt 3 gives 3 × (int)Croche ticks.
				int between = (int)w.pauseBetween * w.pauseBetweenInt, after = (int)w.pauseAfter * w.pauseAfterInt;
				Assert.Equal(between, a.ntickToWait);
				Assert.Equal(after, a.ntickToWaitAfter);
				// One between-wait is counted per entry of dec, plus the final wait. For example,
				// 4 entries, a between-wait of 6 and an after-wait of 12 give 4 × 6 + 12 = 36.
				Assert.Equal(after + between * w.dec.Length, a.duration);
				waves++;
			}
		// This asserts that more than one real wave was checked, so the formula was tested on
		// actual waves.
		Assert.True(waves > 1);
	}

	[Fact]
	public void AnEnnemysWeaponIsPickedByDifficultyElseItsOwn() {
		Engine.Reset();
		Content.Ensure();
		// ConfigIngame lives on a new GameObject, and its difficulty field drives PickWeapons.
		ConfigIngame config = new GameObject("Config").AddComponent<ConfigIngame>();
		ISequence<IEnnemyWaveRoot> level = Load(Data.levelsPerWorld - 1).sequences[0];
		IEnnemyParam drone = ((IEnnemyWave)level[0]).ennemy;
		IEnnemyParam boss = ((IEnnemyWave)level[level.count - 1]).ennemy;

		config.difficulty = 1;
		// At difficulty 1 the drone gets exactly its difficulty-1 weapon, a different object from
		// its difficulty-0 one.
		Assert.Same(drone.WeaponsDifficulty(1), config.PickWeapons<IWeapon>(drone));
		Assert.NotSame(drone.WeaponsDifficulty(0), config.PickWeapons<IWeapon>(drone));
		// The boss falls back to its own Weapons.
		Assert.Same(boss.Weapons, config.PickWeapons<IWeapon>(boss));
		config.difficulty = Data.nbDifficulties;
		// A difficulty index equal to Data.nbDifficulties is past the last slot and yields null
		// without an exception.
		Assert.Null(config.PickWeapons<IWeapon>(drone));
	}

	// ---- a text of everything a level holds, read through the interfaces both halves implement

	static string Describe(ILevel level) {
		// Each sequence becomes one line, built by Seq with Describe for waves.
		return string.Join("\n", level.ConvertAll(s => Seq(s, x => Describe(x))));
	}

	static string V(params Vector2[] v) {
		// The "R" round-trip format keeps every float bit-exact, so rounding cannot hide a
		// difference.
		return string.Join(",", v.Select(x => x.x.ToString("R") + ":" + x.y.ToString("R")));
	}

	static string Seq<T>(ISequence<T> s, Func<T, string> item) {
		// The Length values are joined by commas, then each stored item up to ItemsLength is
		// described. The text follows the stored items, not the expanded play order.
		return "[" + string.Join(",", s.Length) + "](" + string.Join(";", Enumerable.Range(0, s.ItemsLength).Select(i => item(s.getItem(i)))) + ")";
	}

	static string Describe(IEnnemyWaveRoot w) {
		// A message is described by its text and its boss-warning and sound flags. Any other root
		// is cast to IEnnemyWave.
		if (w is IMessageLevel) {
			var m = (IMessageLevel)w;
			return "msg " + m.Message + " " + m.isWarningBoss + " " + m.playSound;
		}
		var e = (IEnnemyWave)w;
		string common = "ennemy{" + Describe(e.ennemy) + "} dec " + V(e.dec) + " after " + e.pauseAfter + e.pauseAfterInt
			+ " between " + e.pauseBetween + e.pauseBetweenInt + " mask " + string.Join(",", e.shotAllowedMask) + " bonus "
			+ string.Join(",", Enumerable.Range(0, e.bonusesLength).Select(i => e.bonus(i).type + ":" + e.bonusRand[i]));
		// Bullet-like waves add their origin, angle, spawn index and bullet shape. All other waves
		// are treated as curve waves.
		if (w is IEnnemyWaveLikeBullet) {
			var l = (IEnnemyWaveLikeBullet)w;
			return "like " + common + " at " + V(l.origin) + " " + l.angular + " spawn " + l.indice_spawn + " shape{" + Describe(l.bulletShape) + "}";
		}
		var c = (IEnnemyWaveWithCurve)w;
		return "curve " + common + " x" + c.nPerCircle + " " + c.percentSilent + " phases "
			+ string.Join(";", Enumerable.Range(0, c.phasesLength).Select(i => Describe(c.GetPhase(i))));
	}

	static string Describe(EnnemyWaveWithCurve.IPhase p) {
		// A missing direction curve prints "-".
		string dir = p.directionCurve == null ? "-" : p.directionCurve.rotationSpeed + ":" + string.Join(",", p.directionCurve.directions.Select(d => d.time + "/" + d.angular));
		// Only the first and last curve points are written.
		return "(" + V(p.curve[0], p.curve[p.curve.Count - 1]) + " " + p.speed + " " + p.immortel + " " + p.rotationType + " r" + p.rayonCircleCurve
			+ " dir " + dir + " shot " + p.dt_shot + p.dt_shot_i + " m" + p.munitions + " w " + Describe(p.Weapons) + ")";
	}

	static string Describe(IEnnemyParam e) {
		// Null prints "-", so an empty slot on either side compares equal.
		if (e == null) return "-";
		return e.life + " " + e.sprite + " " + e.scoreIncrement + " " + e.ennemyType + " w " + Describe(e.Weapons) + " wd "
			+ string.Join("|", Enumerable.Range(0, e.WeaponsDifficultyCount).Select(d => Describe(e.WeaponsDifficulty(d))))
			+ " death " + Describe(e.ShootOnDestroy) + " sub " + (e.sub_ennemy == null ? "-" : Describe((IEnnemyWaveRoot)e.sub_ennemy))
			+ " parts " + string.Join(",", Enumerable.Range(0, e.partLength).Select(i => e.part(i).rayon + "@" + e.part(i).angular + "{" + Describe(e.part(i).p) + "}"));
	}

	static string Describe(IWeapon w) {
		if (w == null) return "-";
		// The weapon's tracks are joined with "+", each written through Seq.
		return string.Join("+", Enumerable.Range(0, w.Count).Select(i => Seq(w[i], Describe)));
	}

	/// <summary>
	/// Items are told apart in this order: laser, then animation, then plain shot. A shot's event
	/// weapon is described recursively.
	/// </summary>
	static string Describe(IBulletWeaponScriptableROOT w) {
		if (w == null) return "-";
		string head = w.deltaTime + " " + V(w.spawns) + " ";
		if (w is ILaserScriptable) {
			var l = (ILaserScriptable)w;
			return head + "laser " + string.Join(",", l.angulars) + " " + l.nHit + " " + l.periode + " " + l.tempsCharge + " " + l.laserSize;
		}
		if (w is IBulletWeaponAnimScriptable) return head + "anim " + ((IBulletWeaponAnimScriptable)w).animationIndex;
		var b = (IBulletWeaponScriptable)w;
		return head + "shot " + b.kind + " " + b.n + " " + b.angular + " " + b.speedBullet + " " + b.damage + " s" + b.spriteindice + " i" + b.bulletsIndex
			+ " ev " + b.eventTime + " " + b.eventDestroy + " " + b.launchActif + " {" + Describe(b.eventWeapon) + "}";
	}
}
