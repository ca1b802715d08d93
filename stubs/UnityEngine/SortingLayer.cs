// Stand-in for the Unity engine (UnityEngine): SortingLayer (one fixed table of the sorting layers the game names).
namespace UnityEngine
{
    public partial struct SortingLayer
    {
        static readonly string[] names = { "Default", "Background", "Entity", "Effect", "UI", "UI_Forward" };

        public static int NameToID(string name)
        {
            for (int i = 0; i < names.Length; i++)
                if (names[i] == name) return i;
            return 0;
        }

        internal static string IDToName(int id) => id >= 0 && id < names.Length ? names[id] : "Default";
    }
}
