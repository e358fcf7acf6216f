/// <summary>
/// Binds RadioPlayerPrefEnum to the stored PlayerMoverDigit.Mode preference.
/// </summary>
public class RadioMoverDigitMode : RadioPlayerPrefEnum<PlayerMoverDigit.Mode, PlayerPreferenceEnumMoverDigitMode, ScriptFieldPlayerPreferenceEnumMoverDigitMode>
{
}
