using System;

/// <summary>
/// Picks a PlayerPreference by the name of its Data member.
/// </summary>
[Serializable]
public struct ScriptFieldPlayerPreference : IScriptField<PlayerPreference> {
    public string member;

    public PlayerPreference f {
        get { return ScriptField.Find<PlayerPreference>(member); }
    }
}
