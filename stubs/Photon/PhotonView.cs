// Stand-in for Photon (PUN classic, as this game modified it): PhotonView, a networked object's id, owner and RPCs.
using System.Collections.Generic;
using UnityEngine;

public partial class PhotonView : Photon.MonoBehaviour
{
    public const int MAX_VIEW_IDS = 1000;

    // Public so that Object.Instantiate copies them from the prepared prefab, as PUN does.
    public int ownerId;
    public int viewIdField;
    public int instantiationId;
    public object[] instantiationDataField;
    public bool isRuntimeInstantiated;
    public List<Component> ObservedComponents = new List<Component>();
    public bool isQuickSerialize;
    public bool IsCanSerializeView = true;

    internal bool didAwake;
    internal bool removedFromLocalViewList;
    /// <summary>The creator given by TransferCreatorship (-1: the one the view id names).</summary>
    internal int creatorActorNr = -1;

    /// <summary>This modified PUN's compress infos (Hunter.Pun.CompressInfo), one per value written on the
    /// stream; filled when the view is serialized to other clients, which never happens with one player.</summary>
    public List<object> CompressInfoList;

    public int viewID
    {
        get { return viewIdField; }
        set
        {
            bool viewMustRegister = didAwake && viewIdField == 0;
            ownerId = value / MAX_VIEW_IDS;
            viewIdField = value;
            if (viewMustRegister) PhotonNetwork.networkingPeer.RegisterPhotonView(this);
        }
    }

    public bool isSceneView { get { return CreatorActorNr == 0; } }
    public int CreatorActorNr { get { return creatorActorNr >= 0 ? creatorActorNr : viewIdField / MAX_VIEW_IDS; } }

    public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }

    public bool isOwnerActive { get { return ownerId != 0 && PhotonNetwork.networkingPeer.mActors.ContainsKey(ownerId); } }

    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient); }
    }

    /// <summary>This game's addition: the view is live on the network (has an id and is registered).</summary>
    public bool isActived
    {
        get
        {
            PhotonView v;
            return viewIdField != 0 && PhotonNetwork.networkingPeer.photonViewList.TryGetValue(viewIdField, out v) && ReferenceEquals(v, this);
        }
    }

    public object[] instantiationData
    {
        get { return instantiationDataField; }
        set { instantiationDataField = value; }
    }

    protected internal void Awake()
    {
        if (viewIdField != 0)
        {
            PhotonNetwork.networkingPeer.RegisterPhotonView(this);
        }
        didAwake = true;
    }

    protected internal void OnDestroy()
    {
        if (!removedFromLocalViewList)
        {
            PhotonNetwork.networkingPeer.LocalCleanPhotonView(this);
        }
    }

    public void TransferOwnership(PhotonPlayer newOwner) { TransferOwnership(newOwner.ID); }
    public void TransferOwnership(int newOwnerId) { ownerId = newOwnerId; }

    /// <summary>This game's addition: the view counts as made by the new creator, so the room's cleanup of what a
    /// leaver made spares it. Its id stays: the game calls this while it walks the view list.</summary>
    public void TransferCreatorship(PhotonPlayer newCreator) { creatorActorNr = newCreator.ID; }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, targetPlayer, parameters);
    }

    public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }
    public static PhotonView Get(GameObject gameObj) { return gameObj.GetComponent<PhotonView>(); }

    public static PhotonView Find(int viewID) { return PhotonNetwork.networkingPeer.GetPhotonView(viewID); }

    public override string ToString()
    {
        return string.Format("View ({0}){1} on {2} {3}", viewID, "", gameObject != null ? gameObject.name : "GO==null", isSceneView ? "(scene)" : string.Empty);
    }
}
