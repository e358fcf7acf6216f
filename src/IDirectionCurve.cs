/// <summary>
/// A timeline of headings an enemy turns to.
/// </summary>
public interface IDirectionCurve
{
    DirectionCurve.RotationType rotationType { get; }
    DirectionCurve.TimeLineDirection[] directions { get; }
    float rotationSpeed { get; }
}
