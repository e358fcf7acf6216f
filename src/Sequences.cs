/*
 * Helpers over run-length sequences where item i repeats Length[i] times and indices wrap modulo
 * the total count.
 */
using System;
using UnityEngine;

public static class Sequences {
  public static bool error<T>(DataSequences<T> t) {
    for (int i = 0; i < t.ItemsLength; i++)
      if (t.getItem(i) == null)
        return true;
    return t.Length.Length != t.ItemsLength || Array.Exists(t.Length, i => i == 0);
  }

  public static int count<T>(DataSequences<T> t) {
    var c = 0;
    foreach (var i in t.Length)
      c += i;
    return c;
  }

  public static int Step<T>(DataSequences<T> t, int index0) {
    // A count of 0 throws DivideByZeroException. With lengths [2,3,1] and index0 8: 8 mod 6 = 2,
    // which skips run 0, so run 1's start, 2, is returned.
    var index = index0 % count(t);
    int step = 0;
    int i;
    for (i = 0; i < t.Length.Length && index >= t.Length[i]; i++) {
      index -= t.Length[i];
      step += t.Length[i];
    }
    if (i >= t.ItemsLength || i < 0) {
      Debug.Log("i=" + i + " coun = " + t.ItemsLength + " count = " + count(t) + " index = " + index + " index0=" + index0);
    }

    return step;
  }

  public static T Access<T>(DataSequences<T> t, int index) {
    // An empty total logs an error and falls back to item 0.
    if (count(t) == 0) {
      Debug.LogError("count = 0 ???");
      return t.getItem(0);
    }
    index %= count(t);
    int i;
    for (i = 0; i < t.Length.Length && index >= t.Length[i]; index -= t.Length[i], i++)
      ;
    if (i >= t.ItemsLength || i < 0)
      return default(T);
    return t.getItem(i);
  }
}
