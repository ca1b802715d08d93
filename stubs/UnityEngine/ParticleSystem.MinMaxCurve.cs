// Stand-in for the Unity engine (UnityEngine): ParticleSystem.MinMaxCurve (a constant).
namespace UnityEngine
{
    public partial class ParticleSystem
    {
        public partial struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}
