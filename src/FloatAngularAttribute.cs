using UnityEngine;

/// <summary>
/// Editor drawer for an angle in radians: its reference direction and how many snap steps a turn
/// has.
/// </summary>
public class FloatAngularAttribute : PropertyAttribute
{
    public readonly float reference;
    public readonly int steps;

    public FloatAngularAttribute(float reference, int steps)
    {
        this.reference = reference;
        this.steps = steps;
    }
}
