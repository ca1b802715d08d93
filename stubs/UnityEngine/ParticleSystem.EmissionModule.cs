// Stand-in for the Unity engine (UnityEngine): ParticleSystem.EmissionModule (a handle on the system's emission settings).
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        /// <summary>A class here, so that a copy still changes the system's settings, as Unity's handle does.</summary>
        public partial class EmissionModule
        {
            public bool enabled = true;
            public MinMaxCurve rate = new MinMaxCurve(10f);
        }
    }
}
