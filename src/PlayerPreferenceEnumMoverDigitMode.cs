/// <summary>
/// The stored way the ship follows the finger.
/// </summary>
public class PlayerPreferenceEnumMoverDigitMode : PlayerPreferenceValue<PlayerMoverDigit.Mode> {
    public PlayerPreferenceEnumMoverDigitMode(string key) : base(key, PlayerMoverDigit.Mode.Relative) {
    }
}
