/*
 * Stores a run-length sequence: item i occupies length[i] consecutive positions, so count is the
 * sum of the lengths and the indexer wraps through Sequences.Access. SequenceScriptableObject is
 * the serialized asset form, and SequenceFlat is read from a NetStream or converted from another
 * sequence. The non-generic base lets code read count and error without knowing the item type.
 */
using System;
using UnityEngine;

public abstract class SequenceScriptableObjectEI : ScriptableObject
{
    public abstract int count { get; }
    /// <summary>
    /// The generic subclass leaves error abstract, so each concrete asset class must supply it.
    /// </summary>
    public abstract bool error { get; }
}

public abstract class SequenceScriptableObject<Timpl, TInterface> : SequenceScriptableObjectEI,
    ISequence<TInterface>
    where Timpl : TInterface
    where TInterface : class
{
    public Timpl[] items;
    [SerializeField]
    private int[] length;
    public void ForEach(Action<TInterface> f) {
        // Visits each stored item once, not once per repeated position.
        Array.ForEach(items, x => f(x));
    }
    public TInterface getItem(int i) {
        return items[i];
    }
    public int ItemsLength { get { return items.Length; } }
    public int[] Length { get { return length; } }
    public override int count { get { return Sequences.count(this); } }
    /// <summary>
    /// With lengths [2,3], indices 0 to 1 give items[0], 2 to 4 give items[1], and 5 wraps back to
    /// items[0].
    /// </summary>
    public TInterface this[int index] { get { return Sequences.Access(this, index); } }
}
public class SequenceFlat<T> : ISequence<T>
{
    T[] items;
    int[] length;
    public SequenceFlat(WimpNet.NetStream stream, Func<WimpNet.NetStream, T> ReadT)
    {
        // Lengths come before items in the stream.
        length = stream.ReadInts();
        items = stream.ReadTab(ReadT);
    }
    /// <summary>
    /// Leaves both arrays null; the converters fill them through object initializers.
    /// </summary>
    public SequenceFlat()
    { }

    public T getItem(int i) {
        return items[i];
    }
    public int ItemsLength { get { return items.Length; } }
    public SequenceFlat<T2> ConvertAll<T2>(Converter<T,T2> f)
    {
        // The new sequence shares this one's length array, so a change to either affects both.
        return new SequenceFlat<T2>(){
            items = Array.ConvertAll(items, f),
            length = this.length
        };
    }
    /// <summary>
    /// Copies the items and the run lengths of any sequence into a flat one.
    /// </summary>
    public static SequenceFlat<U> ConvertFrom<U>(DataSequences<U> s)
    {
        var items = new U[s.ItemsLength];
        for (int i = 0; i < items.Length; i++)
            items[i] = s.getItem(i);
        return new SequenceFlat<U>(){
            items = items,
            length = s.Length
        };
    }
    public void ForEach(Action<T> f)
    {
        Array.ForEach(items, f);
    }
    public T[] Items { get { return items; } }
    public int[] Length { get { return length; } }
    public int count { get { return Sequences.count(this); } }
    public T this[int index] { get { return Sequences.Access(this, index); } }
    public bool error { get { return Sequences.error(this); } }
}
