using UnityEngine;

/// <summary>
/// Editor aid on GameObject fields.
/// </summary>
public class PreselectPanAttribute : PropertyAttribute
{
}
