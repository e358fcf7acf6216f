/*
 * Rebuilds a level from a stream written as four shared tables (bonuses, weapons, enemies, waves),
 * followed by the level fields and the sequences. Enemies, waves and flat weapons hold raw indices
 * after reading. Each is completed only once all four tables exist, so references can point at any
 * entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WimpNet;

public class EnnemyWaveMultiSeqFlat :ILevel
{
	public int bonusesLength {
		get
		{
			return this.Bonusses.Length;
		}
	}

	public IBonusItem bonus(int i) {
		return Bonusses [i];
	}

	public List<T> ConvertAll<T> (Converter<ISequence<IEnnemyWaveRoot>, T> func)
	{
		return new List<ISequence<IEnnemyWaveRoot>>(sequences).ConvertAll<T>(func);
	}

	public int CountEnnemis { get; set ; }
	public int CountLife { get; set ; }
	public int[] Numbers { get; set ; }
	public int DepthDifficulty { get; set ; }
	public int[] NextLevels { get; set ; }
	
	public ISequence<IEnnemyWaveRoot>[] sequences
	{
		get;
		set;
	}
	
	private IBonusItem[] Bonusses;
	
	public EnnemyWaveMultiSeqFlat(NetStream stream)
	{
		var bonusses = stream.ReadTab (s => new FlatBonusItem(s));
		var all_weapons = stream.ReadTab (s=> SerialisationTools.ReadWeaponScriptable (s));
		var all_ennemis = stream.ReadTab (s => new FlatEnnemyParam (s));
		var allwaves = stream.ReadTab (SerialisationTools.ReadEnnemyWaveRoot);

		foreach (var ennemy in all_ennemis)
		{
			ennemy.Complete(all_ennemis,bonusses,all_weapons,allwaves);
		}

		foreach (var wave in allwaves)
		{
			// Only EnnemyWaveFlat waves carry indices to resolve here; other wave types are left
			// as read.
			if (wave is EnnemyWaveFlat)
			{
				((EnnemyWaveFlat) wave).Complete(all_ennemis,bonusses,all_weapons,allwaves);
			}
		}
		
		foreach (var weapon in all_weapons)
		{
			if (weapon is FlatBulletWeaponScriptableROOT)
			{
				((FlatBulletWeaponScriptableROOT) weapon).Complete(all_ennemis,bonusses,all_weapons,allwaves);
			}
		}
		
		this.CountEnnemis = stream.ReadInt ();
		this.CountLife = stream.ReadInt ();
		this.Numbers = stream.ReadInts ();
		// Level bonuses are indices into the bonus table read first, not new items.
		this.Bonusses = stream.ReadTab (s => bonusses [s.ReadInt ()]);
		this.DepthDifficulty = stream.ReadInt ();
		this.NextLevels = stream.ReadInts ();
		this.sequences = stream.ReadTab (s => ReadSequences (allwaves, s));
	}

	ISequence<IEnnemyWaveRoot> ReadSequences(IEnnemyWaveRoot[] allwaves,NetStream stream)
	{
		// Each sequence step is a wave index resolved against allwaves.
		return new SequenceFlat<IEnnemyWaveRoot>(stream,s => allwaves [s.ReadInt ()]);
	}
}
