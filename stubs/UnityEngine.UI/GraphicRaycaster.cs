// Stand-in for Unity's UI (UnityEngine.UI): GraphicRaycaster, the marker that lets a canvas take pointer input (no raycasts are made).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class GraphicRaycaster : UIBehaviour
    {
    }
}
