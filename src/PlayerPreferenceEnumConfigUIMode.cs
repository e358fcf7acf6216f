/// <summary>
/// The stored HUD side.
/// </summary>
public class PlayerPreferenceEnumConfigUIMode : PlayerPreferenceValue<Data.ConfigUIMode> {
    public PlayerPreferenceEnumConfigUIMode(string key) : base(key, Data.ConfigUIMode.Gauche) {
    }
}
