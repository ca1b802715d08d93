// Stand-in for Photon (PUN classic, as this game modified it): NetworkingPeer, the client's view list, actors and name server hosts.
using System.Collections.Generic;
using UnityEngine;

public partial class Region
{
    public CloudRegionCode Code;
    public string HostAndPort;
    public int Ping;

    public static CloudRegionCode Parse(string codeAsString)
    {
        codeAsString = codeAsString.ToLower();
        CloudRegionCode code;
        if (System.Enum.TryParse(codeAsString, out code)) return code;
        return CloudRegionCode.none;
    }

    public override string ToString() { return string.Format("'{0}' \t{1}ms \t{2}", Code, Ping, HostAndPort); }
}

public partial class NetworkingPeer
{
    // The local server stands for every name server; these names are labels only and never looked up.
    public string NameServerHost_cn = "ns.photonengine.local-cn";
    public string NameServerHost_abroad = "ns.photonengine.local";
    public string NameServerHost = "ns.photonengine.local";

    public Dictionary<int, PhotonView> photonViewList = new Dictionary<int, PhotonView>();
    public Dictionary<int, PhotonPlayer> mActors = new Dictionary<int, PhotonPlayer>();
    public bool loadingLevelAndPausedNetwork;
    public int DisconnectTimeout = 10000;
    public bool IsUseCompress;
    public CloudRegionCode CloudRegion = CloudRegionCode.none;
    public List<Region> AvailableRegions;

    /// <summary>The level LoadLevel asked for is loaded: what arrives is handled again.</summary>
    internal void NewSceneLoaded()
    {
        loadingLevelAndPausedNetwork = false;
        PhotonNetwork.isMessageQueueRunning = true;
    }

    public bool IsInPhotonViewList(int viewID) { return photonViewList.ContainsKey(viewID); }

    public PhotonView GetPhotonView(int viewID)
    {
        PhotonView result;
        photonViewList.TryGetValue(viewID, out result);
        if (result != null && result == null) { photonViewList.Remove(viewID); return null; }
        return result;
    }

    public void RegisterPhotonView(PhotonView netView)
    {
        if (netView.viewID == 0) return;
        PhotonView listedView;
        if (photonViewList.TryGetValue(netView.viewID, out listedView))
        {
            if (!ReferenceEquals(netView, listedView))
            {
                Debug.LogError(string.Format("PhotonView ID duplicate found: {0}. New: {1} old: {2}. Maybe one wasn't destroyed on scene load?! Check for 'DontDestroyOnLoad'. Destroying old entry, adding new.", netView.viewID, netView, listedView));
            }
            RemoveInstantiatedGO(listedView.gameObject, true);
        }
        photonViewList[netView.viewID] = netView;
        netView.removedFromLocalViewList = false;
    }

    /// <summary>Takes the view out of the network (it stays in the scene).</summary>
    public void UnRegisterPhotonView(PhotonView netView)
    {
        if (netView == null) return;
        LocalCleanPhotonView(netView);
    }

    internal bool LocalCleanPhotonView(PhotonView view)
    {
        view.removedFromLocalViewList = true;
        PhotonView listed;
        if (photonViewList.TryGetValue(view.viewID, out listed) && ReferenceEquals(listed, view))
        {
            return photonViewList.Remove(view.viewID);
        }
        return false;
    }

    internal void RemoveInstantiatedGO(GameObject go, bool localOnly)
    {
        if (go == null) return;
        foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
        {
            if (view != null) LocalCleanPhotonView(view);
        }
        Object.Destroy(go);
    }

    public void SetMasterClient(int playerId, bool sync)
    {
        PhotonNetwork.SwitchMasterClient(playerId);
    }

    /// <summary>This game's addition: leaves the name server (used after pinging the regions).</summary>
    public void DisconnectFromNameServer()
    {
        PhotonNetwork.Disconnect();
    }

    /// <summary>This game's addition: goes from the name server to the master server of a region.</summary>
    public bool ConnectToRegionMaster(CloudRegionCode region)
    {
        return PhotonNetwork.ConnectToMaster(region);
    }
}

public partial class ServerSettings
{
    public enum HostingOption { NotSet = 0, PhotonCloud = 1, SelfHosted = 2, OfflineMode = 3, BestRegion = 4 }
    public HostingOption HostType = HostingOption.BestRegion;
}

public partial class PhotonPingManager
{
    /// <summary>The region with the lowest ping of the last pass.</summary>
    public Region BestRegion
    {
        get
        {
            Region result = null;
            int bestRtt = int.MaxValue;
            if (PhotonNetwork.networkingPeer.AvailableRegions == null) return null;
            foreach (Region region in PhotonNetwork.networkingPeer.AvailableRegions)
            {
                if (region.Ping != 0 && region.Ping < bestRtt) { bestRtt = region.Ping; result = region; }
            }
            return result;
        }
    }
}
