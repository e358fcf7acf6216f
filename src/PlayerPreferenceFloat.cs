/// <summary>
/// A stored float.
/// </summary>
public class PlayerPreferenceFloat : PlayerPreferenceValue<float> {
    public PlayerPreferenceFloat(string key, float val) : base(key, val) {
    }
}
