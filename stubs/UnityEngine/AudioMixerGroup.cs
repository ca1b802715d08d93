// Stand-in for the Unity engine (UnityEngine.Audio): AudioMixerGroup.
namespace UnityEngine.Audio
{
    public partial class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
