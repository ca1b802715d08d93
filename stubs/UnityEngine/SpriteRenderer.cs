// Stand-in for the Unity engine (UnityEngine): SpriteRenderer (sprite and colour held).
namespace UnityEngine
{
    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
