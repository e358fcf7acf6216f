// Stands in for the cloud-save library's readers of stored values.
using System;

namespace Cloud {
    /// <summary>
    /// Reads a stored PlayerPreferenceTransaction: two longs, val then spent.
    /// </summary>
    public static class CloudUtils {
        public static int GetTransactionVal(byte[] data, int offset) {
            return (int)BitConverter.ToInt64(data, offset);
        }

        public static long GetTransactionSpent(byte[] data, int offset) {
            return BitConverter.ToInt64(data, offset + 8);
        }
    }
}
