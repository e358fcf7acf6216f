// Stand-in for UnityEngine.TextAsset (Unity engine): a text or binary file asset.
using System.Text;

namespace UnityEngine
{
    /// <summary>File contents as bytes or UTF-8 text.</summary>
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        /// <summary>Stand-in constructor: an asset holding these bytes.</summary>
        public TextAsset(byte[] bytes) { m_bytes = bytes; }

        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
        public override string ToString() { return text; }
    }
}
