/// <summary>
/// A stored int.
/// </summary>
public class PlayerPreference : PlayerPreferenceValue<int> {
    public PlayerPreference(string key, int val = 0) : base(key, val) {
    }
}
