using System;

/// <summary>
/// Picks an IObservable&lt;int&gt; by the name of its Data member.
/// </summary>
[Serializable]
public struct ScriptFieldIntObservable : IScriptField<IObservable<int>> {
    public string member;

    public IObservable<int> f {
        get { return ScriptField.Find<IObservable<int>>(member); }
    }
}
