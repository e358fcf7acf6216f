using UnityEngine;

/// <summary>
/// Restricts the inspector's key picker of a TranslatedString to keys that start with prefix.
/// </summary>
public class prefix_translation_keyAttribute : PropertyAttribute {
    public readonly string prefix;

    public prefix_translation_keyAttribute(string prefix) {
        this.prefix = prefix;
    }
}
