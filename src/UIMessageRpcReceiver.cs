using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Carries UI calls to every client: the callers send RpcUICallMethodEvent through this
    /// object's PhotonView, and each receiving client calls method_name on the object found at the
    /// path receiver_name, passing the message along (methods may take it or take nothing).
    /// </summary>
    public class UIMessageRpcReceiver : Photon.MonoBehaviour
    {
        public static UIMessageRpcReceiver Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        [PunRPC]
        void RpcUICallMethodEvent(UICallMethodEventMessage msg)
        {
            GameObject receiver = GameObject.Find(msg.receiver_name);
            if (receiver == null)
            {
                Debug.LogWarning("RpcUICallMethodEvent: no object at " + msg.receiver_name + " for " + msg.method_name);
                return;
            }
            receiver.SendMessage(msg.method_name, msg);
        }
    }
}
