using System;

/// <summary>
/// Picks a PlayerPreferenceEnumConfigUIMode by the name of its Data member.
/// </summary>
[Serializable]
public struct ScriptFieldPlayerPreferenceEnumConfigUIMode : IScriptField<PlayerPreferenceEnumConfigUIMode> {
    public string member;

    public PlayerPreferenceEnumConfigUIMode f {
        get { return ScriptField.Find<PlayerPreferenceEnumConfigUIMode>(member); }
    }
}
