// Stand-in for the Unity engine (UnityEngine): RenderTexture.
namespace UnityEngine
{
    public partial class RenderTexture : Texture
    {
    }
}
