/// <summary>
/// Raw data of a sequence: its items and, in parallel, how many slots each item fills.
/// </summary>
public interface DataSequences<T>
{
    int ItemsLength { get; }
    T getItem(int i);
    int[] Length { get; }
}
