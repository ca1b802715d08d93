// Stand-in for the Unity engine (UnityEngine): Graphics (nothing is drawn).
namespace UnityEngine
{
    public static partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
