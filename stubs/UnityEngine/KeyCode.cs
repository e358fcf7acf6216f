// Stand-in for UnityEngine.KeyCode (Unity engine): key identifiers.
namespace UnityEngine
{
    /// <summary>Keyboard and mouse keys (only used as a field type by the game).</summary>
    public enum KeyCode
    {
        None = 0
    }
}
