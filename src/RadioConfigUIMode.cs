/// <summary>
/// Radio button group bound to the Data.ConfigUIMode preference through RadioPlayerPrefEnum.
/// </summary>
public class RadioConfigUIMode : RadioPlayerPrefEnum<Data.ConfigUIMode, PlayerPreferenceEnumConfigUIMode, ScriptFieldPlayerPreferenceEnumConfigUIMode>
{
}
