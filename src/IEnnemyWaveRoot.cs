/// <summary>
/// An entry of a level sequence: the ticks to wait between its spawns and before it starts.
/// </summary>
public interface IEnnemyWaveRoot : TimedObject, IMarkEnnemy
{
    int ntickToWait { get; }
    int ntickToWaitAfter { get; }
    void Preload();
}
