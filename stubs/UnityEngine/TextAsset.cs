// Stand-in for the Unity engine (UnityEngine): TextAsset (text or bytes read from the Resources folder).
namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                // Unity drops a UTF-8 byte order mark.
                var s = System.Text.Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes => m_Bytes;

        public override string ToString() => text;
    }
}
