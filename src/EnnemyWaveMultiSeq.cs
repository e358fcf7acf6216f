/*
 * Editor asset for a level: a MultiSeq of wave sequences plus enemy and life counts, bonus
 * settings, difficulty depth and next levels, exposed read-only through ILevel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RectTransform = UnityEngine.RectTransform;

public class EnnemyWaveMultiSeq : MultiSeq<EnnemyWaveSeq,EnnemyWaveRoot,IEnnemyWaveRoot> ,ILevel
{
	public int CountEnnemis {
		get
		{
			return countEnnemis;
		}
	}

	public int CountLife {
		get
		{
			return countLife;
		}
	}

	public int[] Numbers {
		get
		{
			return numbers;
		}
	}

	public BonusItem[] Bonusses {
		get
		{
			return bonusses;
		}
	}

	public int DepthDifficulty {
		get
		{
			return depth_difficulty;
		}
	}

	public int[] NextLevels {
		get
		{
			return nextLevels;
		}
	}

	public List<T> ConvertAll<T> (Converter<ISequence<IEnnemyWaveRoot>, T> func)
	{
		// Each sequence is converted to a SequenceFlat first, so func sees the same ISequence form
		// that EnnemyWaveMultiSeqFlat hands it.
		return  new List<EnnemyWaveSeq>(sequences).ConvertAll<T>(x=>func (SequenceFlat<IEnnemyWaveRoot>.ConvertFrom<IEnnemyWaveRoot> (x)));
	}
	public int bonusesLength {
		get
		{
			return Bonusses.Length;
		}
	}

	public IBonusItem bonus(int i) {
		return Bonusses[i];
	}

	public int countEnnemis;
	public int countLife;

	[Header("Bonus")]
	public int[] numbers;
	public BonusItem[] bonusses;
	
	public int depth_difficulty;
	public int[] nextLevels;
}
