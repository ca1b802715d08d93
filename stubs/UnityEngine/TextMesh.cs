// Stand-in for the Unity engine (UnityEngine): TextMesh (text, colour and style held).
namespace UnityEngine
{
    public partial class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public FontStyle fontStyle;
    }
}
