// Stand-in for the Unity engine (UnityEngine): Texture2D (RGBA32 pixel bytes held; PNG decoding is not done).
namespace UnityEngine
{
    public partial class Texture2D : Texture
    {
        byte[] m_Data;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Data = new byte[width * height * 4];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height) { }

        public void LoadRawTextureData(byte[] data) => m_Data = (byte[])data.Clone();

        /// <summary>Keeps the file's bytes; the size stays as it was (no image decoder here).</summary>
        public bool LoadImage(byte[] data)
        {
            m_Data = (byte[])data.Clone();
            return true;
        }

        /// <summary>Gives back the bytes loaded with LoadImage, else the raw pixels.</summary>
        public byte[] EncodeToPNG() => (byte[])m_Data.Clone();

        public void Apply() { }
    }
}
