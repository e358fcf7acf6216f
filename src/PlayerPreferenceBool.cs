/// <summary>
/// A stored bool.
/// </summary>
public class PlayerPreferenceBool : PlayerPreferenceValue<bool> {
    public PlayerPreferenceBool(string key) : base(key, false) {
    }
}
