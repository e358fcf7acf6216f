// Stands in for the cloud-save service: the "cloud" is one local file.
using System.Collections.Generic;
using System.IO;

namespace Cloud {
    /// <summary>
    /// Keeps a copy of a bag's prefs in a file: a count, then each key and byte length, then the
    /// bytes one after another.
    /// </summary>
    public static class CloudSave {
        /// <summary>
        /// Offers the copy in path (if any) to bag.OverrideValues and, if it says so, writes it
        /// into the prefs. Then saves the local values to path, now and on each change the bag
        /// reports.
        /// </summary>
        public static void Register(DataBag bag, string path) {
            Dictionary<string, OverridableData> datas = bag.datas;
            if (File.Exists(path)) {
                var offsets = new Dictionary<string, int>();
                var lengths = new Dictionary<string, int>();
                byte[] data = Read(path, offsets, lengths);
                if (bag.OverrideValues(data, offsets, lengths)) {
                    foreach (var kv in datas) {
                        if (offsets.ContainsKey(kv.Key)) {
                            byte[] b = new byte[lengths[kv.Key]];
                            System.Array.Copy(data, offsets[kv.Key], b, 0, b.Length);
                            kv.Value.bytes = b;
                        }
                    }
                }
            }
            Write(path, datas);
            bag.register_onchange(() => Write(path, datas));
        }

        static byte[] Read(string path, Dictionary<string, int> offsets, Dictionary<string, int> lengths) {
            using (var r = new BinaryReader(File.OpenRead(path))) {
                int n = r.ReadInt32();
                int at = 0;
                for (int i = 0; i < n; i++) {
                    string key = r.ReadString();
                    offsets[key] = at;
                    lengths[key] = r.ReadInt32();
                    at += lengths[key];
                }
                return r.ReadBytes(at);
            }
        }

        static void Write(string path, Dictionary<string, OverridableData> datas) {
            var parts = new List<byte[]>();
            using (var w = new BinaryWriter(File.Create(path))) {
                w.Write(datas.Count);
                foreach (var kv in datas) {
                    byte[] b = kv.Value.bytes;
                    parts.Add(b);
                    w.Write(kv.Key);
                    w.Write(b.Length);
                }
                foreach (byte[] b in parts)
                    w.Write(b);
            }
        }
    }
}
