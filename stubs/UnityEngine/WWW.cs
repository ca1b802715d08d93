// Stand-in for the Unity engine (UnityEngine): WWW (no network here: every request ends at once with an error).
namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction
    {
        public WWW(string url) { this.url = url; }

        public string url { get; }
        public bool isDone => true;
        public string error => "No network in this build: " + url;
        public Texture2D texture => null;
        public override bool keepWaiting => false;
    }
}
