using UnityEngine;

/// <summary>
/// invalid(): true for NaN or an infinity (in any coordinate of a vector).
/// </summary>
public static class FloatExtensions {
    public static bool invalid(this float f) {
        return float.IsNaN(f) || float.IsInfinity(f);
    }

    public static bool invalid(this Vector2 v) {
        return v.x.invalid() || v.y.invalid();
    }
}
