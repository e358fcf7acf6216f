using UnityEngine;

/// <summary>
/// Editor picker for an achievement id.
/// </summary>
public class achievmentAttribute : PropertyAttribute
{
}
