/*
 * Editor-side base for an enemy wave: it holds the enemy, per-spawn offsets, timing and
 * per-difficulty shot and bonus settings, exposes them through IEnnemyWave, and derives tick
 * counts from the timing fields. Before writing, CollectCommon gathers the referenced enemy and
 * bonuses into shared lists so that WriteCommon can store each reference as its index in those
 * lists. The static Mark and Preload helpers walk any armed object's common weapon list and then
 * each per-difficulty weapon list.
 */
using UnityEngine;
using System;
using static PapierAMusique;
using WimpNet;
using System.Collections.Generic;

public abstract class EnnemyWave : EnnemyWaveRoot,IEnnemyWave
{
	public Color editorColor;
	public EnnemyParam ennemy;
	
	/// <summary>
	/// One offset per spawned enemy; its length is the wave's count, and it multiplies the
	/// between-spawn pause in duration.
	/// </summary>
	[HideInInspector]
	public Vector2[] dec;
	public int pauseBetweenInt = 0;
	public PapierAMusique.TimeUnit pauseAfter = TimeUnit.Croche;
	public int pauseAfterInt = 1;
	public PapierAMusique.TimeUnit pauseBetween = TimeUnit.Croche;

	
	[HideInInspector]
	public bool [] shotAllowed;
	[HideInInspector]
	public int []  shotAllowedMask;

	[Header("Bonus que chaque ennemy peut laisser et le pourcentage de chance")]
	public float [] bonusRand;
	public BonusItem [] bonuses;
	
	IEnnemyParam IEnnemyWave.ennemy { get { return ennemy;} }
	
	PapierAMusique.TimeUnit IEnnemyWave.pauseAfter {
		get
		{
			return pauseAfter;
		}
	}
	
	int IEnnemyWave.pauseAfterInt {
		get
		{
			return pauseAfterInt;
		}
	}
	
	PapierAMusique.TimeUnit IEnnemyWave.pauseBetween {
		get
		{
			return pauseBetween;
		}
	}

	int IEnnemyWave.pauseBetweenInt {
		get
		{
			return pauseBetweenInt;
		}
	}

	
	Vector2[] IEnnemyWave.dec {
		get
		{
			return dec;
		}
	}
	bool[] IEnnemyWave.shotAllowed {
		get
		{
			return shotAllowed;
		}
	}
	int[] IEnnemyWave.shotAllowedMask {
		get
		{
			return shotAllowedMask;
		}
	}
	float[] IEnnemyWave.bonusRand {
		get
		{
			return bonusRand;
		}
	}
	int IEnnemyWave.bonusesLength {
		get
		{
			return bonuses.Length;
		}
	}
	IBonusItem IEnnemyWave.bonus(int i) {
		return bonuses[i];
	}
	
	
	
	
	public override void MarkActiveEnnemies (bool[] buffer)
	{
		if(ennemy != null)
		{
			ennemy.MarkActiveEnnemies(buffer);
		}
	}

	public override void Preload ()
	{
		if (ennemy!= null)
		{
			ennemy.Preload();
		}
	}
	
	public virtual int number { get { return dec.Length; } }
	
	/// <summary>
	/// Ticks for the whole wave are the after pause once plus the between pause once per offset;
	/// e.g. with both units casting to 4, pauseAfterInt 1, pauseBetweenInt 2 and 3 offsets, the
	/// result is 4*1 + 4*2*3 = 28.
	/// </summary>
	public override int duration { get { return (int) pauseAfter * pauseAfterInt + ((int) pauseBetween * pauseBetweenInt * dec.Length); } }
	
	public override int ntickToWait { get { return (int) pauseBetween * pauseBetweenInt; } }
	
	public override int ntickToWaitAfter { get { return (int) pauseAfter * pauseAfterInt; } }
	
	public static bool ShotAllowed(IEnnemyWave ennemyWave,int i)
	{
		// Shift binds tighter than &, so this tests bit number 'difficulty' of the mask:
		// difficulty 2 gives 4, so mask 5 passes and mask 3 does not.
		return 0 != (1 << ConfigIngame.I.difficulty &  ennemyWave.shotAllowedMask[i]);
	}
	

	
	protected EnnemyWave()
	{}
	
	public void WriteCommon(NetStream stream,List<EnnemyParam> all_ennemis,List<BonusItem>all_bonusses,List<BulletWeaponScriptableROOT> all_weapons)
	{
		// IndexOf gives -1 when ennemy is null or not in the list, and EnnemyWaveFlat.Complete
		// treats -1 as no enemy. EnnemyWaveFlat's constructor reads these values back in this same
		// order, so any change here must be mirrored there.
		stream.WriteInt(all_ennemis.IndexOf(ennemy));
		stream.WriteInt((int)pauseAfter);
		stream.WriteInt (pauseAfterInt);
		stream.WriteInt((int)pauseBetween);
		stream.WriteInt (pauseBetweenInt);
		stream.WriteTab(SerialisationTools.WriteVector2,dec);
		stream.WriteBools(shotAllowed);
		stream.WriteInts(shotAllowedMask);
		stream.WriteFloats (bonusRand);
		
		stream.WriteTab(delegate(NetStream str, BonusItem scriptable) {
			str.WriteInt(all_bonusses.IndexOf(scriptable));
		}, bonuses);
	}
	
	
	public void CollectCommon(List<BonusItem> allBonusses,List<BulletWeaponScriptableROOT> allWeapons,List<EnnemyParam> allEnnemis,List<EnnemyWaveRoot> allWaves)
	{
		// Must run before WriteCommon, whose IndexOf lookups only find items gathered into these
		// lists.
		if (ennemy) ennemy.Collect(allBonusses,allWeapons,allEnnemis,allWaves);
		
		SerialisationTools.CollectScriptables(bonuses, allBonusses);
	}
	
	
	public static void Mark<T>(ArmedI<T> a,bool []buffer) where T: IWeapon
	{
		if (a.Weapons != null)
		{
			a.Weapons.ForEach(w=> w.MarkActiveEnnemies(buffer));
		}

		// Covers difficulties 0 to nbDifficulties-1 and skips any difficulty whose weapon list is
		// null.
		for (int i=0;i<Data.nbDifficulties;i++)
		{
			var weapons = a.WeaponsDifficulty(i);
			
			if (weapons != null)
			{
				weapons.ForEach(x => x.MarkActiveEnnemies(buffer));
			}
		}
	}
	
	
	public static void Preload<T>(ArmedI<T> a) where T: IWeapon
	{
		if (a.Weapons != null)
		{
			a.Weapons.Preload();
		}
		
		for (int i=0;i<Data.nbDifficulties;i++)
		{
			var weapons = a.WeaponsDifficulty(i);
			
			if (weapons != null)
			{
				weapons.Preload();
			}
		}
	}
}
