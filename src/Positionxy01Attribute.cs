using UnityEngine;

/// <summary>
/// Editor picker for a 0..1 point on the sprite held in the named field.
/// </summary>
public class Positionxy01Attribute : PropertyAttribute
{
    public readonly string spriteField;
    public readonly bool flag;

    public Positionxy01Attribute(string spriteField, bool flag)
    {
        this.spriteField = spriteField;
        this.flag = flag;
    }
}
