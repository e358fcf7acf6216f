using System;

/// <summary>
/// A stored bool[n1, n2, n3]; onchange gets (a, b, c, new value).
/// </summary>
public class PlayerPreferenceArray3DBool : PlayerPreferenceData<bool> {
    public event Action<int, int, int, bool> onchange;
    readonly int n2, n3;

    public PlayerPreferenceArray3DBool(string key, int n1, int n2, int n3) : base(key, Fill(n1 * n2 * n3, false)) {
        this.n2 = n2;
        this.n3 = n3;
    }

    public bool this[int a, int b, int c] {
        get { return values[(a * n2 + b) * n3 + c]; }
        set {
            if (Set((a * n2 + b) * n3 + c, value) && onchange != null)
                onchange(a, b, c, value);
        }
    }
}
