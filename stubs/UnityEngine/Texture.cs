// Stand-in for the Unity engine (UnityEngine): Texture (a size, held).
namespace UnityEngine
{
    public partial class Texture : Object
    {
        internal int m_Width, m_Height;

        public int width => m_Width;
        public int height => m_Height;
    }
}
