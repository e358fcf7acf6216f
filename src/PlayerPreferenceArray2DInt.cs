using System;

/// <summary>
/// A stored int[n1, n2]; onchange gets (a, b, new value).
/// </summary>
public class PlayerPreferenceArray2DInt : PlayerPreferenceData<int> {
    public event Action<int, int, int> onchange;
    readonly int n2;

    public PlayerPreferenceArray2DInt(string key, int n1, int n2) : base(key, Fill(n1 * n2, 0)) {
        this.n2 = n2;
    }

    public int this[int a, int b] {
        get { return values[a * n2 + b]; }
        set {
            if (Set(a * n2 + b, value) && onchange != null)
                onchange(a, b, value);
        }
    }
}
