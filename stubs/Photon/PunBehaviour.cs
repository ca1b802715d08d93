// Stand-in for Photon (PUN classic): Photon.MonoBehaviour (photonView) and Photon.PunBehaviour (the callbacks as virtual methods).
namespace Photon
{
    public partial class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = PhotonView.Get(this);
                return pvCache;
            }
        }
    }

    public partial class PunBehaviour : Photon.MonoBehaviour
    {
        /// <summary>
        /// This stub declares only these callbacks. PUN's PunBehaviour also has others, such as
        /// OnUpdatedFriendList, OnCustomAuthenticationFailed and OnOwnershipRequest, and overriding
        /// one of those here fails to compile.
        /// </summary>
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnConnectionFail(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonPlayerDisconnectedBeforeDestroy(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnPhotonMaxCccuReached() { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
    }
}

/// <summary>Marks a method that PhotonView.RPC may call by name.</summary>
[System.AttributeUsage(System.AttributeTargets.Method)]
public partial class PunRPC : System.Attribute { }

public partial interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public partial struct PhotonMessageInfo
{
    private readonly int timeInt;
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
    {
        sender = player;
        timeInt = timestamp;
        photonView = view;
    }

    public double timestamp { get { return (uint)timeInt / 1000.0; } }
}

/// <summary>Carries the values an observed component writes (SendNext, with the optional compress ranges of
/// this modified PUN) and reads back (ReceiveNext).</summary>
public partial class PhotonStream
{
    private readonly bool write;
    private readonly System.Collections.Generic.List<object> writeData = new System.Collections.Generic.List<object>();
    private readonly System.Collections.Generic.List<object[]> compressParameters = new System.Collections.Generic.List<object[]>();
    private object[] readData;
    private int currentItem;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        readData = incomingData;
    }

    public bool isWriting { get { return write; } }
    public bool isReading { get { return !write; } }
    public int Count { get { return write ? writeData.Count : readData.Length; } }

    public void SendNext(object obj, params object[] compressParameters)
    {
        if (!write) { UnityEngine.Debug.LogError("Error: you cannot write/send to a stream that is in read mode"); return; }
        writeData.Add(obj);
        this.compressParameters.Add(compressParameters);
    }

    public object ReceiveNext()
    {
        if (write) { UnityEngine.Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; }
        object obj = readData[currentItem];
        currentItem++;
        return obj;
    }

    public object[] ToArray() { return writeData.ToArray(); }
}
