using UnityEngine;

/// <summary>
/// Path asset that curve-wave enemies follow, as a polyline in 0..1 board space. Points[0] is where
/// the enemy appears (before its wave offset is added).
/// </summary>
public class WaveCurve : ScriptableObject, IWaveCurve
{
    public Vector2[] points;

    public Vector2 this[int i] { get { return points[i]; } }
    public int Count { get { return points.Length; } }
    public float Length { get { return LengthOf(points); } }
    public Vector2 Evaluate(float distance) { return Sample(points, distance); }

    /// <summary>
    /// Path length for an enemy shifted by dec. The offset moves the whole path, so this is the
    /// curve's own length.
    /// </summary>
    public static float to(IWaveCurve curve, Vector2 dec)
    {
        return curve.Length;
    }

    /// <summary>
    /// Sum of the segment lengths.
    /// </summary>
    public static float LengthOf(Vector2[] pts)
    {
        float l = 0;
        for (int i = 1; i < pts.Length; i++)
            l += Vector2.Distance(pts[i - 1], pts[i]);
        return l;
    }

    /// <summary>
    /// The point at that distance along the polyline; before the start gives the first point,
    /// past the end the last one. No point gives zero.
    /// </summary>
    public static Vector2 Sample(Vector2[] pts, float distance)
    {
        if (pts.Length == 0)
            return Vector2.zero;
        if (distance <= 0)
            return pts[0];
        for (int i = 1; i < pts.Length; i++)
        {
            float seg = Vector2.Distance(pts[i - 1], pts[i]);
            if (distance <= seg)
                return seg > 0 ? Vector2.Lerp(pts[i - 1], pts[i], distance / seg) : pts[i];
            distance -= seg;
        }
        return pts[pts.Length - 1];
    }
}
