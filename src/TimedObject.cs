/// <summary>
/// Something placed on a timeline: its length in ticks and whether it loops.
/// </summary>
public interface TimedObject
{
    int duration { get; }
    bool repeat { get; }
}
