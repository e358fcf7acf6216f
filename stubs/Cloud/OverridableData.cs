// Stands in for the cloud-save library's handle on one synced value.
using System;

namespace Cloud {
    /// <summary>
    /// One synced pref, seen as its bytes.
    /// </summary>
    public class OverridableData {
        readonly Func<byte[]> getter;
        readonly Action<byte[]> setter;

        public OverridableData(Func<byte[]> get, Action<byte[]> set) {
            getter = get;
            setter = set;
        }

        public byte[] bytes {
            get { return getter(); }
            set { setter(value); }
        }
    }
}
