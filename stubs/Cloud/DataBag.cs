// Stands in for the cloud-save library's bag: the set of prefs a game syncs, and its conflict rule.
using System;
using System.Collections.Generic;

namespace Cloud {
    /// <summary>
    /// The prefs to sync (datas, by key), the rule that decides whether a stored copy replaces
    /// the local values (OverrideValues), and when to save (register_onchange).
    /// </summary>
    public abstract class DataBag {
        public abstract Dictionary<string, OverridableData> datas { get; }

        /// <summary>
        /// True when the stored copy (data, each pref's bytes at offsets[key], lengths[key] long)
        /// replaces the local values.
        /// </summary>
        public abstract bool OverrideValues(byte[] data, Dictionary<string, int> offsets, Dictionary<string, int> lengths);

        /// <summary>
        /// Called once with the action that saves the local values.
        /// </summary>
        public abstract void register_onchange(Action onchange);

        /// <summary>
        /// Adds pref to d under its key. The sizes are the bag's record of the array's dimensions;
        /// the pref already has them.
        /// </summary>
        protected void A<T>(Dictionary<string, OverridableData> d, PlayerPreferenceData<T> pref, params int[] sizes) {
            d[pref.key] = new OverridableData(() => pref.bytes, b => pref.bytes = b);
        }

        /// <summary>
        /// The name of pref's bytes in offsets and lengths.
        /// </summary>
        protected string key<T>(PlayerPreferenceData<T> pref) {
            return pref.key;
        }
    }
}
