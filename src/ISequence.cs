using System;

/// <summary>
/// A looping sequence: the indexer gives the item playing at a slot, count the slots in one loop.
/// </summary>
public interface ISequence<T> : DataSequences<T>
{
    T this[int index] { get; }
    int count { get; }
    void ForEach(Action<T> f);
}
