// Stand-in for the Unity engine (UnityEngine): QualitySettings (held values).
namespace UnityEngine
{
    public static partial class QualitySettings
    {
        static int level;

        public static int vSyncCount { get; set; } = 1;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;

        internal static void Reset() { level = 0; vSyncCount = 1; }
    }
}
