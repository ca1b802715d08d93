// Stand-in for the Unity engine (UnityEngine): Light (held, lights nothing).
namespace UnityEngine
{
    public partial class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }
}
