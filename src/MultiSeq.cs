/*
 * Stores lists of item sequences as an asset. MultiSeqI exposes a non-generic Count and Error.
 * MultiSeq implements them over the sequences array and forwards ForEach and indexing to each
 * SequenceScriptableObject.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public abstract class MultiSeqI : ScriptableObject
{
    public abstract int Count
    {
        get;
    }
    public abstract bool Error
    {
        get;
    }
}

public class MultiSeq<T1, T2, T2Interface> : MultiSeqI, IMultiSeq<ISequence<T2Interface>>
    where T1 : SequenceScriptableObject<T2,T2Interface>
    where T2 : T2Interface
    where T2Interface : class
{
    public T1[] sequences;

    public void ForEach(Action<T2Interface> f) {
        Array.ForEach(sequences, x => x.ForEach(f));
    }

    public ISequence<T2Interface> this[int i] { get { return sequences[i]; } }

    /// <summary>
    /// A null sequences array counts as 0.
    /// </summary>
    public override int Count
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

    public override bool Error
    {
        get { return Array.Exists(sequences, s => Sequences.error(s)); }
    }
}
