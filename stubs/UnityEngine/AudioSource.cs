// Stand-in for the Unity engine (UnityEngine): AudioSource (plays silently: a clip plays for its length in real time).
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool ignoreListenerPause;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        // A copy made by Instantiate is not playing.
        [System.NonSerialized] bool m_Playing, m_Paused;
        [System.NonSerialized] float m_StartedAt;   // Time.realtimeSinceStartup at the clip's time 0
        [System.NonSerialized] float m_PausedTime;

        /// <summary>
        /// Playback position here comes from Time.realtimeSinceStartup, not from Unity's audio
        /// engine, so a 2 s clip at pitch 2 stops counting as playing after 1 s of wall time.
        /// </summary>
        float Now => Time.realtimeSinceStartup;

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                if (clip == null) return 0f;
                if (m_Paused) return m_PausedTime;
                if (!m_Playing) return 0f;
                float t = (Now - m_StartedAt) * pitch;
                return loop && clip.length > 0f ? t % clip.length : System.Math.Min(t, clip.length);
            }
            set
            {
                if (m_Paused) m_PausedTime = value;
                else m_StartedAt = Now - value / (pitch == 0f ? 1f : pitch);
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || clip == null) return false;
                if (!loop && (Now - m_StartedAt) * pitch >= clip.length) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true;
            m_Paused = false;
            m_StartedAt = Now;
        }

        public void Stop() { m_Playing = false; m_Paused = false; }

        public void Pause()
        {
            if (!isPlaying) return;
            m_PausedTime = time;
            m_Paused = true;
        }
    }
}
