using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stored Ts under key in PlayerPrefs, read from there on first use. A scalar is a one-element
/// store; arrays are flat, last index fastest. The stored form is the base64 of bytes.
/// </summary>
public abstract class PlayerPreferenceData<T> {
    public readonly string key;
    readonly T[] defaults;
    T[] values_;

    // Bytes per element: 1 for bool, 8 for long and DateTime, 4 for int, float and enums.
    static readonly int size = typeof(T) == typeof(bool) ? 1 : (typeof(T) == typeof(long) || typeof(T) == typeof(DateTime)) ? 8 : 4;

    protected PlayerPreferenceData(string key, T[] defaults) {
        this.key = key;
        this.defaults = defaults;
    }

    /// <summary>
    /// n copies of fill, except the first elements, which are given.
    /// </summary>
    protected static T[] Fill(int n, T fill, params T[] first) {
        T[] a = new T[n];
        for (int i = 0; i < n; i++)
            a[i] = i < first.Length ? first[i] : fill;
        return a;
    }

    protected T[] values {
        get {
            if (values_ == null)
                values_ = PlayerPrefs.HasKey(key) ? Decode(Convert.FromBase64String(PlayerPrefs.GetString(key))) : (T[])defaults.Clone();
            return values_;
        }
    }

    /// <summary>
    /// Writes element i and saves. False, with nothing saved, when it already held v.
    /// </summary>
    protected bool Set(int i, T v) {
        if (EqualityComparer<T>.Default.Equals(values[i], v))
            return false;
        values[i] = v;
        PlayerPrefs.SetString(key, Convert.ToBase64String(bytes));
        return true;
    }

    /// <summary>
    /// The saved layout, also the cloud copy: each element little-endian, in order. Setting it
    /// replaces and saves the values; elements it lacks keep their defaults.
    /// </summary>
    public byte[] bytes {
        get {
            byte[] b = new byte[values.Length * size];
            for (int i = 0; i < values.Length; i++)
                Buffer.BlockCopy(ToBytes(values[i]), 0, b, i * size, size);
            return b;
        }
        set {
            values_ = Decode(value);
            PlayerPrefs.SetString(key, Convert.ToBase64String(bytes));
        }
    }

    T[] Decode(byte[] b) {
        T[] a = (T[])defaults.Clone();
        for (int i = 0; i < a.Length && (i + 1) * size <= b.Length; i++)
            a[i] = FromBytes(b, i * size);
        return a;
    }

    static byte[] ToBytes(T v) {
        object o = v;
        if (o is bool) return BitConverter.GetBytes((bool)o);
        if (o is float) return BitConverter.GetBytes((float)o);
        if (o is long) return BitConverter.GetBytes((long)o);
        if (o is DateTime) return BitConverter.GetBytes(((DateTime)o).ToBinary());
        return BitConverter.GetBytes(Convert.ToInt32(o));
    }

    static T FromBytes(byte[] b, int at) {
        Type t = typeof(T);
        object o;
        if (t == typeof(bool)) o = BitConverter.ToBoolean(b, at);
        else if (t == typeof(float)) o = BitConverter.ToSingle(b, at);
        else if (t == typeof(long)) o = BitConverter.ToInt64(b, at);
        else if (t == typeof(DateTime)) o = DateTime.FromBinary(BitConverter.ToInt64(b, at));
        else if (t.IsEnum) o = Enum.ToObject(t, BitConverter.ToInt32(b, at));
        else o = BitConverter.ToInt32(b, at);
        return (T)o;
    }
}
