// Stand-in for the Unity engine (UnityEngine): AudioClip (a length and samples held; nothing is heard).
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        int m_Samples = 44100, m_Channels = 1, m_Frequency = 44100;
        float[] m_Data;

        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;

        /// <summary>
        /// The stream flag is ignored here; every sample is held in memory.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency, m_Data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            m_Data ??= new float[m_Samples * m_Channels];
            for (int i = 0; i < data.Length && offsetSamples * m_Channels + i < m_Data.Length; i++)
                m_Data[offsetSamples * m_Channels + i] = data[i];
            return true;
        }
    }
}
