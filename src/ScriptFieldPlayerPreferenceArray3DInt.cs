using System;

/// <summary>
/// Picks a PlayerPreferenceArray3DInt by the name of its Data member.
/// </summary>
[Serializable]
public struct ScriptFieldPlayerPreferenceArray3DInt : IScriptField<PlayerPreferenceArray3DInt> {
    public string member;

    public PlayerPreferenceArray3DInt f {
        get { return ScriptField.Find<PlayerPreferenceArray3DInt>(member); }
    }
}
