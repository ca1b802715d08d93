// Stand-in for the Unity engine (UnityEngine): Sprite (a texture area, held).
namespace UnityEngine
{
    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot };

        /// <summary>A blank placeholder for art that is not here.</summary>
        internal static Sprite Blank(string name) =>
            new Sprite { name = name, texture = new Texture2D(4, 4) { name = name }, rect = new Rect(0, 0, 4, 4), pivot = new Vector2(2, 2) };
    }
}
