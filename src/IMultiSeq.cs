/// <summary>
/// Several sequences played side by side, one per track.
/// </summary>
public interface IMultiSeq<T>
{
    T this[int i] { get; }
    int Count { get; }
}
