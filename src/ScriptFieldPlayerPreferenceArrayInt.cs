using System;

/// <summary>
/// Picks an IPlayerPreferenceArrayInt by member name: a Data pref, or a QuestsRecompenses reward
/// such as Coins.
/// </summary>
[Serializable]
public struct ScriptFieldPlayerPreferenceArrayInt : IScriptField<IPlayerPreferenceArrayInt> {
    public string member;

    public IPlayerPreferenceArrayInt f {
        get { return ScriptField.Find<IPlayerPreferenceArrayInt>(member); }
    }
}
