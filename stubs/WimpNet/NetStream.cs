// Stands in for the networking library's binary stream (WimpNet.NetStream): little-endian 4-byte
// int and float, 1-byte bool, every array prefixed by an int count, strings as byte length + UTF-8.
using System;
using System.IO;
using System.Text;

namespace WimpNet
{
    /// <summary>
    /// Binary stream over a byte array: a writer when built with no argument, a reader over a slice
    /// otherwise.
    /// </summary>
    public class NetStream
    {
        MemoryStream mem;
        BinaryWriter writer;
        BinaryReader reader;

        public NetStream()
        {
            mem = new MemoryStream();
            writer = new BinaryWriter(mem, Encoding.UTF8);
        }

        public NetStream(byte[] data, int offset, int length)
        {
            mem = new MemoryStream(data, offset, length, false);
            reader = new BinaryReader(mem, Encoding.UTF8);
        }

        /// <summary>The bytes written so far.</summary>
        public byte[] ToArray()
        {
            writer.Flush();
            return mem.ToArray();
        }

        public void WriteInt(int v) { writer.Write(v); }
        public int ReadInt() { return reader.ReadInt32(); }

        public void WriteFloat(float v) { writer.Write(v); }
        public float ReadFloat() { return reader.ReadSingle(); }

        public void WriteBool(bool v) { writer.Write(v); }
        public bool ReadBool() { return reader.ReadBoolean(); }

        /// <summary>Byte length then UTF-8 bytes; null is written as length -1.</summary>
        public void WriteLString(string v)
        {
            if (v == null)
            {
                WriteInt(-1);
                return;
            }
            var bytes = Encoding.UTF8.GetBytes(v);
            WriteInt(bytes.Length);
            writer.Write(bytes);
        }

        public string ReadLString()
        {
            int n = ReadInt();
            if (n < 0)
                return null;
            return Encoding.UTF8.GetString(reader.ReadBytes(n));
        }

        public void WriteInts(int[] v) { WriteTab((s, x) => s.WriteInt(x), v); }
        public int[] ReadInts() { return ReadTab(s => s.ReadInt()); }

        public void WriteFloats(float[] v) { WriteTab((s, x) => s.WriteFloat(x), v); }
        public float[] ReadFloats() { return ReadTab(s => s.ReadFloat()); }

        public void WriteBools(bool[] v) { WriteTab((s, x) => s.WriteBool(x), v); }
        public bool[] ReadBools() { return ReadTab(s => s.ReadBool()); }

        /// <summary>Count then each item; a null array is written as empty.</summary>
        public void WriteTab<T>(Action<NetStream, T> write, T[] items)
        {
            if (items == null)
            {
                WriteInt(0);
                return;
            }
            WriteInt(items.Length);
            foreach (var x in items)
                write(this, x);
        }

        public T[] ReadTab<T>(Func<NetStream, T> read)
        {
            int n = ReadInt();
            var res = new T[n];
            for (int i = 0; i < n; i++)
                res[i] = read(this);
            return res;
        }
    }
}
