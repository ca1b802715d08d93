// Stand-in for the Unity engine (UnityEngine): AudioListener (the master volume, held; nothing is heard).
namespace UnityEngine
{
    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
