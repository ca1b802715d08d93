// Stand-in for the Unity engine (UnityEngine): Sprite (a texture area, held).
namespace UnityEngine
{
    public partial class Sprite : Object
    {
        Texture2D m_Texture;
        Vector2 m_Pivot;

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { m_Texture = texture, rect = rect, m_Pivot = pivot };

        /// <summary>A blank placeholder for art that is not here.</summary>
        internal static Sprite Blank(string name) =>
            new Sprite { name = name, m_Texture = new Texture2D(4, 4) { name = name }, rect = new Rect(0, 0, 4, 4), m_Pivot = new Vector2(2, 2) };
    }
}
