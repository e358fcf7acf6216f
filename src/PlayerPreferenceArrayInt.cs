using System;

/// <summary>
/// A stored int[n]; onchange gets (index, new value).
/// </summary>
public class PlayerPreferenceArrayInt : PlayerPreferenceData<int>, IPlayerPreferenceArrayInt {
    public event Action<int, int> onchange;

    /// <summary>
    /// Starts as the given first values, then fill.
    /// </summary>
    public PlayerPreferenceArrayInt(string key, int n, int fill = 0, params int[] first) : base(key, Fill(n, fill, first)) {
    }

    public int this[int i] {
        get { return values[i]; }
        set {
            if (Set(i, value) && onchange != null)
                onchange(i, value);
        }
    }

    public void addOnChange(Action a) {
        onchange += (i, v) => a();
    }
}
