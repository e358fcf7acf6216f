using System;

/// <summary>
/// A stored currency. spent is the total ever taken from it: lowering val adds the difference.
/// Stored as two longs, val then spent.
/// </summary>
public class PlayerPreferenceTransaction : PlayerPreferenceData<long>, IObservable<int> {
    public event Action<int> onchange;

    public PlayerPreferenceTransaction(string key, int val) : base(key, new long[] { val, 0 }) {
    }

    public int val {
        get { return (int)values[0]; }
        set {
            long old = values[0];
            if (value < old)
                Set(1, values[1] + old - value);
            if (Set(0, value) && onchange != null)
                onchange(value);
        }
    }

    public long spent {
        get { return values[1]; }
    }

    public void addOnChange(Action a) {
        onchange += v => a();
    }

    public int Get() {
        return val;
    }

    public void addObserver(Action<int> observer) {
        onchange += observer;
    }
}
