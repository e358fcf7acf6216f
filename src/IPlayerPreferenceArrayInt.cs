using System;

/// <summary>
/// An int array that raises onchange (index, new value) after a write.
/// </summary>
public interface IPlayerPreferenceArrayInt {
    int this[int i] { get; set; }
    event Action<int, int> onchange;
    void addOnChange(Action a);
}
