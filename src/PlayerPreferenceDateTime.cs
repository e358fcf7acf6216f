using System;

/// <summary>
/// A stored date and time.
/// </summary>
public class PlayerPreferenceDateTime : PlayerPreferenceValue<DateTime> {
    public PlayerPreferenceDateTime(string key, DateTime val) : base(key, val) {
    }
}
