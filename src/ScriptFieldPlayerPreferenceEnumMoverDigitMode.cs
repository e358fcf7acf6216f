using System;

/// <summary>
/// Picks a PlayerPreferenceEnumMoverDigitMode by the name of its Data member.
/// </summary>
[Serializable]
public struct ScriptFieldPlayerPreferenceEnumMoverDigitMode : IScriptField<PlayerPreferenceEnumMoverDigitMode> {
    public string member;

    public PlayerPreferenceEnumMoverDigitMode f {
        get { return ScriptField.Find<PlayerPreferenceEnumMoverDigitMode>(member); }
    }
}
