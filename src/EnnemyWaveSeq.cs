/*
 * Enemy-wave sequence asset whose error flag comes from Sequences.error.
 */
using UnityEngine;

public class EnnemyWaveSeq : SequenceScriptableObject<EnnemyWaveRoot,IEnnemyWaveRoot>
{

	public override bool error
	{
		get
		{
			return Sequences.error<IEnnemyWaveRoot>(this);
		}
	}
}
