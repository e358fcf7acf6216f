/*
 * Defines a wave type whose enemies also carry a bullet shape, spawn index, origin, angles,
 * ammunition and aim direction, in an editor form and a flat form. EnnemyWaveLikeBullet is the
 * editor form: Collect gathers its references into shared lists, and Write emits a leading 1, then
 * the common EnnemyWave block, then these fields, storing references as list indices.
 * EnnemyWaveFlat and EnnemyWaveLikeBulletFlat rebuild a wave from that stream in two steps. Their
 * constructors read values and raw indices in the written order, and Complete, once all the lists
 * exist, swaps the indices for objects.
 */
using UnityEngine;
using System;
using System.Collections;
using static PapierAMusique;
using System.Collections.Generic;
using WimpNet;

public class EnnemyWaveLikeBullet : EnnemyWave,IEnnemyWaveLikeBullet
{
	int IEnnemyWaveLikeBullet.indice_spawn {
		get
		{
			return indice_spawn;
		}
	}

	IBulletWeaponScriptable IEnnemyWaveLikeBullet.bulletShape {
		get
		{
			return bulletShape;
		}
	}

	float IEnnemyWaveLikeBullet.angular {
		get
		{
			return angular;
		}
	}

	Vector2 IEnnemyWaveLikeBullet.origin {
		get
		{
			return origin;
		}
	}

	int IEnnemyWaveLikeBullet.munitions {
		get
		{
			return munitions;
		}
	}

	BulletEnnemyMover.Direction IEnnemyWaveLikeBullet.shotDirectionPlayer {
		get
		{
			return shotDirectionPlayer;
		}
	}

	float IEnnemyWaveLikeBullet.angularShotDec {
		get
		{
			return angularShotDec;
		}
	}
	
	public int indice_spawn;
	public Vector2 origin;
	[FloatAngular(0,24)]
	public float angular;
	public BulletWeaponScriptable bulletShape;
	public int munitions;
	public BulletEnnemyMover.Direction shotDirectionPlayer;

	[FloatAngular(Mathf.PI,24)]
	public float angularShotDec;
	
	public EnnemyWaveLikeBullet()
	{
		
	}
	
	public override void MarkActiveEnnemies (bool[] buffer)
	{
		base.MarkActiveEnnemies (buffer);
		// bulletShape must be set: unlike ennemy, it is used without a null check here and in
		// Preload and Collect.
		this.bulletShape.MarkActiveEnnemies(buffer);
	}

	public override void Preload ()
	{
		base.Preload ();
		bulletShape.Preload();
	}

	public override void Write(NetStream stream, List<EnnemyParam> all_ennemis, List<BonusItem> all_bonusses, List<BulletWeaponScriptableROOT> all_weapons) {
		// Type tag written ahead of the common block. The Flat constructors start at the enemy
		// index, so the tag must already have been consumed when they run.
		stream.WriteInt(1);
		this.WriteCommon(stream,all_ennemis,all_bonusses,all_weapons);
		stream.WriteInt (indice_spawn);
		SerialisationTools.WriteVector2(stream, origin);
		stream.WriteFloat (angular);
		// Stored as an index into all_weapons, which Collect fills beforehand.
		stream.WriteInt(all_weapons.IndexOf (bulletShape));
		stream.WriteInt(munitions);
		stream.WriteInt((int) shotDirectionPlayer);
		stream.WriteFloat (angularShotDec);
	}
	
	public override void Collect(List<BonusItem> allBonusses,List<BulletWeaponScriptableROOT> allWeapons,List<EnnemyParam> allEnnemis,List<EnnemyWaveRoot> allWaves)
	{
		this.CollectCommon(allBonusses,allWeapons,allEnnemis,allWaves);
		bulletShape.Collect(allBonusses,allWeapons,allEnnemis,allWaves);
	}
	
}




public abstract class EnnemyWaveFlat : IEnnemyWaveRoot,IEnnemyWave
{
	int IEnnemyWave.bonusesLength {
		get
		{
			return bonuses.Length;
		}
	}
	
	IBonusItem IEnnemyWave.bonus(int i) {
		return bonuses[i];
	}


	/// <summary>
	/// Null until Complete runs, so bonusesLength and bonus throw if called before then.
	/// </summary>
	private IBonusItem[] bonuses;


	private int indice_ennemy;
	/// <summary>
	/// Raw indices into the bonus table, kept from the constructor until Complete resolves them.
	/// </summary>
	private int[] bonusses_indice;
	
	
	public float [] bonusRand {
		get;
		set;
	}

	public Vector2[] dec {
		get;
		set;
	}

	public IEnnemyParam ennemy {
		get;
		set;
	}

	public int duration {
		get {
			// Uses the same tick formula as EnnemyWave.duration, so the editor and flat forms
			// agree.
			return (int)pauseAfter * pauseAfterInt + ((int) pauseBetween * pauseBetweenInt * dec.Length);
		}
	}

	public int ntickToWait {
		get {
			return (int) pauseBetween * pauseBetweenInt;
		}
	}

	public int ntickToWaitAfter {
		get {
			return (int) pauseAfter * pauseAfterInt;
		}
	}

	public PapierAMusique.TimeUnit pauseAfter {
		get;
		set;
	}

	public int pauseAfterInt {
		get;
		set;
	}

	public PapierAMusique.TimeUnit pauseBetween {
		get;
		set;
	}

	public int pauseBetweenInt {
		get;
		set;
	}

	public bool repeat {
		get;
		set;
	}

	public bool[] shotAllowed {
		get;
		set;
	}

	public int[] shotAllowedMask {
		get;
		set;
	}

	/// <summary>
	/// Reads in WriteCommon's order; the bonuses arrive as one int array of indices.
	/// </summary>
	public EnnemyWaveFlat(NetStream stream)
	{
		indice_ennemy = stream.ReadInt ();
		this.pauseAfter = (TimeUnit) stream.ReadInt ();
		this.pauseAfterInt = stream.ReadInt ();
		this.pauseBetween = (TimeUnit) stream.ReadInt ();
		this.pauseBetweenInt = stream.ReadInt ();
		this.dec = stream.ReadTab (SerialisationTools.ReadVector2);
		this.shotAllowed = stream.ReadBools ();
		this.shotAllowedMask = stream.ReadInts ();
		this.bonusRand = stream.ReadFloats ();
		this.bonusses_indice = stream.ReadInts ();
	}

	public virtual void MarkActiveEnnemies(bool [] buffer)
	{
		if (this.ennemy != null)
		{
			this.ennemy.MarkActiveEnnemies(buffer);
		}
	}


	public virtual void Preload ()
	{
		if (ennemy != null)
		{
			ennemy.Preload();
		}
	}

	public virtual void Complete (IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons,IEnnemyWaveRoot[] all_waves)
	{
		// -1 means the editor wave's enemy was missing from the list. That leaves ennemy null,
		// which MarkActiveEnnemies and Preload skip.
		if (indice_ennemy != -1)
		{
			this.ennemy = all_ennemis [indice_ennemy];
		}
		 
		// Each index maps straight into all_bonusses, so order and duplicates are kept.
		this.bonuses = Array.ConvertAll (bonusses_indice,delegate(int x) {
			return all_bonusses [x];
		});
	}
}

public class EnnemyWaveLikeBulletFlat : EnnemyWaveFlat,IEnnemyWaveLikeBullet
{
	public int indice_spawn {
		get;
		set;
	}

	public Vector2 origin {
		get;
		set;
	}

	public float angular {
		get;
		set;
	}

	public IBulletWeaponScriptable bulletShape {
		get;
		set;
	}

	public int munitions {
		get;
		set;
	}

	public BulletEnnemyMover.Direction shotDirectionPlayer {
		get;
		set;
	}

	public float angularShotDec {
		get;
		set;
	}

	private int bulletShape_index;

	public EnnemyWaveLikeBulletFlat(NetStream stream) : base(stream)
	{
		indice_spawn = stream.ReadInt ();
		origin = SerialisationTools.ReadVector2 (stream);
		angular = stream.ReadFloat ();
		// Held as an index until Complete; bulletShape stays null before then.
		bulletShape_index = stream.ReadInt ();
		munitions = stream.ReadInt ();
		shotDirectionPlayer = (BulletEnnemyMover.Direction)stream.ReadInt ();
		angularShotDec = stream.ReadFloat ();
	}

	public override void Complete (IList<FlatEnnemyParam> all_ennemis, IList<IBonusItem> all_bonusses, IList<IBulletWeaponScriptableROOT> all_weapons,IEnnemyWaveRoot[] all_waves)
	{
		base.Complete (all_ennemis, all_bonusses, all_weapons,all_waves);
		// as yields null when the entry is not an IBulletWeaponScriptable, and a null bulletShape
		// would make MarkActiveEnnemies and Preload throw.
		bulletShape = (all_weapons [bulletShape_index]) as IBulletWeaponScriptable;
	}


	public override void MarkActiveEnnemies(bool [] buffer)
	{
		base.MarkActiveEnnemies(buffer);
		this.bulletShape.MarkActiveEnnemies(buffer);
	}

	public override void Preload ()
	{
		base.Preload ();
		bulletShape.Preload();
	}
}
