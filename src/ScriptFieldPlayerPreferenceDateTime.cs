using System;

/// <summary>
/// Picks a PlayerPreferenceDateTime by the name of its Data member.
/// </summary>
[Serializable]
public struct ScriptFieldPlayerPreferenceDateTime : IScriptField<PlayerPreferenceDateTime> {
    public string member;

    public PlayerPreferenceDateTime f {
        get { return ScriptField.Find<PlayerPreferenceDateTime>(member); }
    }
}
