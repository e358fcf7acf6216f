using UnityEngine;

/// <summary>
/// Wave curve read back from a level: its points only.
/// </summary>
public class FlatWaveCurve : IWaveCurve
{
    public Vector2[] points;

    public FlatWaveCurve(WimpNet.NetStream stream)
    {
        points = stream.ReadTab(SerialisationTools.ReadVector2);
    }

    public Vector2 this[int i] { get { return points[i]; } }
    public int Count { get { return points.Length; } }
    public float Length { get { return WaveCurve.LengthOf(points); } }
    public Vector2 Evaluate(float distance) { return WaveCurve.Sample(points, distance); }
}
