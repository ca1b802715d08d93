// Stand-in for Unity's UI (UnityEngine): Canvas, holding its sorting order (nothing drawn).
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public partial class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }

        public static void ForceUpdateCanvases() { }
    }
}
