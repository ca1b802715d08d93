// Stand-in for the Unity engine (UnityEngine): LayerMask (one fixed table of the layers the game names).
namespace UnityEngine
{
    public partial struct LayerMask
    {
        /// <summary>Unity's built-in layers; the game names only "UI".</summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value;

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
                if (names[i].Length > 0 && names[i] == layerName) return i;
            return -1;
        }
    }
}
