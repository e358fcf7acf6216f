using System;

/// <summary>
/// Picks a PlayerPreferenceTransaction by the name of its Data member.
/// </summary>
[Serializable]
public struct ScriptFieldPlayerPreferenceTransaction : IScriptField<PlayerPreferenceTransaction> {
    public string member;

    public PlayerPreferenceTransaction f {
        get { return ScriptField.Find<PlayerPreferenceTransaction>(member); }
    }
}
