/// <summary>
/// The stored HUD side.
/// </summary>
public class PlayerPreferenceEnumConfigUIMode : PlayerPreferenceValue<Data.ConfigUIMode> {
    public PlayerPreferenceEnumConfigUIMode(string key, Data.ConfigUIMode val = Data.ConfigUIMode.Gauche) : base(key, val) {
    }
}
