/*
 * Integer comparer for descending order (b − a), shared through a lazily created single instance.
 */
using System.Collections.Generic;

public class RecComparer : IComparer<int> {
    public int Compare(int a, int b) {
        return b-a;
    }
    private static RecComparer i;
    public static RecComparer instance {
        get {
            if(i == null)
                i = new RecComparer();
            return i;
        }
    }
}
