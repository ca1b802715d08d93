// Stand-in for the Unity engine (UnityEngine): AnimationEvent (a named call at a time in a clip).
namespace UnityEngine
{
    public partial class AnimationEvent
    {
        public string functionName;
        public float time;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }
}
