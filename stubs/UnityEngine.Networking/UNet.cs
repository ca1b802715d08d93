// Stand-in for Unity's old networking (UnityEngine.Networking, UNET): NetworkBehaviour, NetworkManager and the ClientRpc attribute. No session is run: an Rpc method called runs here, as on a host.
using System;

namespace UnityEngine.Networking
{
    public partial class NetworkBehaviour : MonoBehaviour
    {
    }

    public partial class NetworkManager : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public partial class ClientRpcAttribute : Attribute
    {
    }
}
