using System;
using System.Collections.Generic;

/// <summary>
/// A ladder of ints that never ends: past the listed entries it goes on from the last one in
/// steps of incr. An incr of 0 marks a one-shot quest.
/// </summary>
[Serializable]
public class InfiniteList {
    public List<int> list = new List<int>();
    public int incr;

    public int this[int i] {
        get { return i < list.Count ? list[i] : list[list.Count - 1] + incr * (i - list.Count + 1); }
    }
}
