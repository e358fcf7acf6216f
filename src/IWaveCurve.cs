using UnityEngine;

/// <summary>
/// A path in 0..1 board space that enemies follow: its points, and a position by distance along it.
/// </summary>
public interface IWaveCurve
{
    Vector2 this[int i] { get; }
    int Count { get; }
    /// <summary>Total length of the path.</summary>
    float Length { get; }
    /// <summary>The point at that distance from the start, clamped to the ends.</summary>
    Vector2 Evaluate(float distance);
}
