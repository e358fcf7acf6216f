using System;

/// <summary>
/// A stored bool[n]; onchange gets (index, new value).
/// </summary>
public class PlayerPreferenceArrayBool : PlayerPreferenceData<bool> {
    public event Action<int, bool> onchange;

    public PlayerPreferenceArrayBool(string key, int n) : base(key, Fill(n, false)) {
    }

    public bool this[int i] {
        get { return values[i]; }
        set {
            if (Set(i, value) && onchange != null)
                onchange(i, value);
        }
    }
}
