/*
 * Rebuilds sequences from a stream in two steps. The constructor reads only index sequences, and
 * Convert then maps each index into a supplied list to get the item sequences. ForEach, the
 * indexer and Error read sequences, so they need Convert to have run first; until then Count is 0.
 * WeaponFlat chains Convert with completing every weapon.
 */
using System;
using WimpNet;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MultiSeqFlat<T> :IMultiSeq<ISequence<T >> where T : class
{
    public SequenceFlat<int>[] sequences_int;
    public SequenceFlat<T>[] sequences;
    public MultiSeqFlat(NetStream stream)
    {

        sequences_int = stream.ReadTab(s => new SequenceFlat<int>(s, s2 => s2.ReadInt()));
    }

    /// <summary>
    /// For example, index sequence [2, 0] with tab [A, B, C] becomes [C, A]. An index outside tab
    /// is logged.
    /// </summary>
    public void Convert (IList<T> tab)
    {
        sequences = Array.ConvertAll(sequences_int, s => s.ConvertAll(x =>
        {
            if (x < 0 || x >= tab.Count)
            {
                Debug.LogError("invalid index : " + x+"("+this.GetType()+")");
            }
            return tab[x];
        }));
    }

    public void ForEach(Action<T> f)
    {
        Array.ForEach(sequences, x => x.ForEach(f));
    }

    public ISequence<T> this[int i] { get { return sequences[i]; } }

    public int Count
    {
        get
        {
            if (sequences != null)
            {
                return sequences.Length;

            }
            return 0;
        }
    }

    public bool Error
    {
        get { return Array.Exists(sequences, s => Sequences.error(s)); }
    }
}

public class WeaponFlat : MultiSeqFlat<IBulletWeaponScriptableROOT>, IWeapon
{
    public WeaponFlat(NetStream stream) : base(stream)
    {
    }

    public void Preload()
    {
        ForEach(x => x.Preload());
    }

    /// <summary>
    /// Convert runs first so ForEach has weapons to visit. Each weapon must be a
    /// FlatBulletWeaponScriptableROOT for the cast to succeed.
    /// </summary>
    public void Complete(
    IList<FlatEnnemyParam> all_ennemis,
     IList<IBonusItem> all_bonusses,
     IList<IBulletWeaponScriptableROOT> all_weapons,
      IEnnemyWaveRoot[] all_waves
        )
    {
        Convert(all_weapons);
        ForEach(x => ((FlatBulletWeaponScriptableROOT)x).Complete(all_ennemis, all_bonusses, all_weapons, all_waves));
    }

    void IWeapon.ForEach(Action<IBulletWeaponScriptableROOT> f)
    {
        ForEach(f);
    }
}
