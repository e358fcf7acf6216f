using System;

/// <summary>
/// A stored scalar: val is saved on set, then onchange gets the new value.
/// </summary>
public class PlayerPreferenceValue<T> : PlayerPreferenceData<T>, IObservable<T> {
    public event Action<T> onchange;

    public PlayerPreferenceValue(string key, T val) : base(key, new T[] { val }) {
    }

    public T val {
        get { return values[0]; }
        set {
            if (Set(0, value) && onchange != null)
                onchange(value);
        }
    }

    public T Get() {
        return val;
    }

    public void addObserver(Action<T> observer) {
        onchange += observer;
    }
}
