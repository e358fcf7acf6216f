using System;

/// <summary>
/// Picks a PlayerPreferenceArray2DInt by the name of its Data member.
/// </summary>
[Serializable]
public struct ScriptFieldPlayerPreferenceArray2DInt : IScriptField<PlayerPreferenceArray2DInt> {
    public string member;

    public PlayerPreferenceArray2DInt f {
        get { return ScriptField.Find<PlayerPreferenceArray2DInt>(member); }
    }
}
