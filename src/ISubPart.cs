/// <summary>
/// A part attached to an enemy on a circle around it.
/// </summary>
public interface ISubPart
{
    bool enabled { get; }
    IEnnemyParam p { get; }
    float angular { get; }
    float rayon { get; }
    BulletEnnemyMover.Direction shotDirectionPlayer { get; }
    int waitShot { get; }
    int munitions { get; }
    float angularShotDec { get; }
    bool silent { get; }
    int immortel { get; }
    bool nextPhaseOnDestroy { get; }
}
