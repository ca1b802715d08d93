// Stand-in for the Unity engine (UnityEngine): ParticleSystem (play state and settings held; no particles).
namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        /// <summary>Systems play on awake unless told otherwise, as Unity's default.</summary>
        bool m_Playing = true;
        EmissionModule m_Emission;

        public float startLifetime = 5f;
        public Color startColor = Color.white;
        public float startSize = 1f;
        public float playbackSpeed = 1f;

        public bool isPlaying => m_Playing;

        /// <summary>No particles are simulated: while playing there is said to be one, once stopped none.</summary>
        public int particleCount => m_Playing ? 1 : 0;

        public EmissionModule emission => m_Emission ??= new EmissionModule();

        public void Play() => Play(true);
        public void Play(bool withChildren) => Each(withChildren, ps => ps.m_Playing = true);

        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Each(withChildren, ps => ps.m_Playing = false);

        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }

        void Each(bool withChildren, System.Action<ParticleSystem> act)
        {
            if (!withChildren) { act(this); return; }
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) act(ps);
        }
    }
}
