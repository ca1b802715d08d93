// Stand-in for the Unity engine (UnityEngine.Sprites): DataUtility (sprite UVs: the whole texture).
namespace UnityEngine.Sprites
{
    public static partial class DataUtility
    {
        public static Vector4 GetOuterUV(Sprite sprite) => new Vector4(0f, 0f, 1f, 1f);
    }
}
