// Stand-in for Photon (PUN classic, as this game modified it): PhotonNetwork against the Photon server stand-in on this
// machine (stubs/PhotonServer; the connection is in PhotonNetwork.Server.cs); offlineMode works as PUN's offline mode,
// all in this process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using PhotonWire;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static partial class PhotonNetwork
{
    public const string versionPUN = "1.90";
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
    public static ServerSettings PhotonServerSettings = new ServerSettings();

    public static int sendRate = 20;
    public static int sendRateOnSerialize = 10;
    /// <summary>This game's addition: the serialize rate of views marked isQuickSerialize.</summary>
    public static int sendRateOnQuickSerialize = 20;
    public static bool isMessageQueueRunning = true;
    /// <summary>This game's addition: the coming connection is only to the name server (to ping regions).</summary>
    public static bool IsJustConnectToNameServer;
    public static bool autoJoinLobby;
    /// <summary>
    /// In this stub this is only a field, while PUN's setter passes the limit on to its peer as the
    /// number of resends allowed before a disconnect.
    /// </summary>
    public static int MaxResendsBeforeDisconnect = 5;
    /// <summary>
    /// Always 0 in this stub, while PUN reports the packets its peer dropped for a failed CRC
    /// check.
    /// </summary>
    public static int PacketLossByCrcCheck { get { return 0; } }
    /// <summary>
    /// Always 0 in this stub, while PUN reports how many reliable commands its peer had to resend.
    /// </summary>
    public static int ResentReliableCommands { get { return 0; } }

    private static bool isOfflineMode;
    private static bool peerConnected;
    private static bool peerConnecting;
    private static ClientState state = ClientState.PeerCreated;
    private static bool inLobby;
    private static Room currentRoom;
    private static string gameVersion;
    private static int lastUsedViewSubId;
    private static readonly PhotonPlayer localPlayer = new PhotonPlayer(true, -1, string.Empty);
    /// <summary>The lobby's room list, as the server last sent it.</summary>
    private static List<RoomInfo> roomList = new List<RoomInfo>();
    /// <summary>LeaveRoom was called: OnLeftRoom is due even if a disconnect comes first.</summary>
    private static bool leavingRoom;
    private static readonly Queue<Action> queued = new Queue<Action>();
    private static HashSet<GameObject> SendMonoMessageTargets;
    private static Type SendMonoMessageTargetType = typeof(UnityEngine.MonoBehaviour);

    #region state

    public static bool offlineMode
    {
        get { Sync(); return isOfflineMode; }
        set
        {
            Sync();
            if (value == isOfflineMode) return;
            if (value && connected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            EnsureHandler();
            isOfflineMode = value;
            currentRoom = null;
            ChangeLocalID(-1);
            if (isOfflineMode)
            {
                SendMonoMessage("OnConnectedToMaster");
            }
        }
    }

    public static bool connected
    {
        get { Sync(); return isOfflineMode || peerConnected; }
    }

    public static bool connecting { get { Sync(); return peerConnecting && !isOfflineMode; } }

    public static ConnectionState connectionState
    {
        get
        {
            Sync();
            if (isOfflineMode) return ConnectionState.Connected;
            if (peerConnecting) return ConnectionState.Connecting;
            if (peerConnected) return state == ClientState.Disconnecting ? ConnectionState.Disconnecting : ConnectionState.Connected;
            return ConnectionState.Disconnected;
        }
    }

    public static ClientState connectionStateDetailed
    {
        get
        {
            Sync();
            if (isOfflineMode) return currentRoom != null ? ClientState.Joined : ClientState.ConnectedToMaster;
            return state;
        }
    }

    public static ServerConnection Server { get; private set; }

    public static CloudRegionCode CloudRegion { get { return networkingPeer.CloudRegion; } }

    public static bool insideLobby { get { Sync(); return inLobby; } }

    public static bool inRoom { get { return connectionStateDetailed == ClientState.Joined && currentRoom != null; } }

    public static Room room { get { return inRoom ? currentRoom : null; } }

    public static PhotonPlayer player { get { Sync(); return localPlayer; } }

    public static PhotonPlayer masterClient
    {
        get
        {
            Sync();
            if (isOfflineMode) return localPlayer;
            if (currentRoom == null) return null;
            PhotonPlayer p;
            networkingPeer.mActors.TryGetValue(currentRoom.MasterClientId, out p);
            return p;
        }
    }

    public static bool isMasterClient
    {
        get { Sync(); return isOfflineMode || (currentRoom != null && currentRoom.MasterClientId == localPlayer.ID); }
    }

    public static PhotonPlayer[] playerList
    {
        get { Sync(); return currentRoom == null ? new PhotonPlayer[0] : networkingPeer.mActors.Values.OrderBy(p => p.ID).ToArray(); }
    }

    public static int countOfPlayersInRooms
    {
        // PUN reads this count from the master server's statistics, but this stub works it out
        // itself. In a room it gives that room's player count. Otherwise it sums the lobby list's
        // rooms, so rooms of 3 and 2 players give 5.
        get { return currentRoom != null ? currentRoom.PlayerCount : roomList.Sum(r => r.PlayerCount); }
    }

    /// <summary>
    /// PUN gives the server time here, shared by the room's clients. This stub gives this client's
    /// own Unity Time.time instead, so two clients do not read the same value.
    /// </summary>
    public static double time { get { return Time.time; } }

    /// <summary>
    /// Unlike PUN's server clock, this is this client's Time.time in milliseconds, cut to an int.
    /// For example, Time.time 2.5 gives 2500.
    /// </summary>
    public static int ServerTimestamp { get { return (int)(Time.time * 1000); } }

    /// <summary>The round trip to the server on this machine.</summary>
    public static int GetPing() { return isOfflineMode ? 0 : 1; }

    public static PhotonHandler photonMono { get { return EnsureHandler(); } }

    #endregion

    #region connection

    /// <summary>
    /// Unlike PUN, Connect reads nothing from PhotonServerSettings, HostType included. Each
    /// connection goes to the address that PhotonNetwork.Server.cs works out.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        return Connect(gameVersion, false, CloudRegionCode.none);
    }

    public static bool ConnectToNameServer(string gameVersion)
    {
        return Connect(gameVersion, true, CloudRegionCode.none);
    }

    /// <summary>Connects again to the master server of the last region.</summary>
    public static bool Reconnect()
    {
        if (peerConnected || peerConnecting) { Debug.LogWarning("Reconnect() failed. It seems the client wasn't connected before?! Current state: " + connectionStateDetailed); return false; }
        return Connect(gameVersion, false, networkingPeer.CloudRegion);
    }

    private static bool Connect(string version, bool nameServerOnly, CloudRegionCode region)
    {
        Sync();
        if (isOfflineMode) { Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline."); offlineMode = false; }
        if (peerConnected || peerConnecting)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + connectionStateDetailed);
            return false;
        }
        EnsureHandler();
        gameVersion = version;
        peerConnecting = true;
        state = ClientState.ConnectingToNameServer;
        Enqueue(() =>
        {
            peerConnecting = false;
            if (!OpenConnection())
            {
                state = ClientState.Disconnected;
                SendMonoMessage("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                SendMonoMessage("OnDisconnectedFromPhoton");
                return;
            }
            peerConnected = true;
            Server = ServerConnection.NameServer;
            state = ClientState.ConnectedToNameServer;
            // PUN receives the region list from the name server. This stub builds it on the client
            // with RegionsOf and sends no request for it.
            networkingPeer.AvailableRegions = RegionsOf(networkingPeer.NameServerHost);
            SendMonoMessage("OnConnectedToPhoton");
            if (nameServerOnly)
            {
                // This game's PUN pings the listed regions when it connects only to ping them.
                if (IsJustConnectToNameServer) PhotonHandler.PingAvailableRegions();
                return;
            }
            CloudRegionCode target = region;
            if (target == CloudRegionCode.none) target = PhotonHandler.BestRegionCodeInPreferences;
            // When no region is named and none is preferred, the first listed region is taken:
            // asia from the abroad host's list, cn from the cn host's.
            if (target == CloudRegionCode.none) target = networkingPeer.AvailableRegions[0].Code;
            EnterMaster(target);
        });
        return true;
    }

    /// <summary>From the name server on to the region's master server; when not connected, it connects first.</summary>
    internal static bool ConnectToMaster(CloudRegionCode region)
    {
        networkingPeer.CloudRegion = region;
        if (!peerConnected && !peerConnecting) return Connect(gameVersion, false, region);
        if (!peerConnected || Server != ServerConnection.NameServer) return false;
        Enqueue(() => { if (peerConnected) EnterMaster(region); });
        return true;
    }

    private static void EnterMaster(CloudRegionCode region)
    {
        networkingPeer.CloudRegion = region;
        Server = ServerConnection.MasterServer;
        state = ClientState.ConnectedToMaster;
        PhotonHandler.BestRegionCodeCurrently = region;
        // The server keeps one lobby for each game version and region.
        Send(Op.Master, w => w.Write(gameVersion + "/" + region));
        if (autoJoinLobby) Send(Op.JoinLobby, null, true);
        else SendMonoMessage("OnConnectedToMaster");
    }

    /// <summary>The name server of the cn host lists the cn region; the other lists the rest.</summary>
    private static List<Region> RegionsOf(string nameServerHost)
    {
        var codes = nameServerHost == networkingPeer.NameServerHost_cn
            ? new[] { CloudRegionCode.cn }
            : new[] { CloudRegionCode.asia, CloudRegionCode.au, CloudRegionCode.cae, CloudRegionCode.eu, CloudRegionCode.@in, CloudRegionCode.jp, CloudRegionCode.kr, CloudRegionCode.sa, CloudRegionCode.us, CloudRegionCode.usw };
        return codes.Select(c => new Region { Code = c, HostAndPort = nameServerHost + "/" + c }).ToList();
    }

    public static void OverrideBestCloudServer(CloudRegionCode region)
    {
        Sync();
        PhotonHandler.BestRegionCodeInPreferences = region;
    }

    public static void Disconnect()
    {
        if (isOfflineMode)
        {
            isOfflineMode = false;
            currentRoom = null;
            ChangeLocalID(-1);
            state = ClientState.Disconnected;
            SendMonoMessage("OnDisconnectedFromPhoton");
            return;
        }
        if (!peerConnected && !peerConnecting) return;
        state = ClientState.Disconnecting;
        Enqueue(() =>
        {
            CloseConnection();
            if (currentRoom != null)
            {
                LeaveLocalRoom();
                if (leavingRoom) SendMonoMessage("OnLeftRoom");
            }
            leavingRoom = false;
            inLobby = false;
            peerConnected = false;
            peerConnecting = false;
            state = ClientState.Disconnected;
            SendMonoMessage("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>
    /// Sends nothing and returns false, while PUN sends its peer's queued commands at once. In this
    /// stub, Send writes each operation to the socket when it is called.
    /// </summary>
    public static bool SendOutgoingCommands() { return false; }

    #endregion

    #region lobby and rooms

    public static bool JoinLobby()
    {
        if (isOfflineMode || !peerConnected || Server != ServerConnection.MasterServer || currentRoom != null) return false;
        Send(Op.JoinLobby, null, true);
        return true;
    }

    public static bool LeaveLobby()
    {
        if (!inLobby) return false;
        Send(Op.LeaveLobby, null);
        Enqueue(() =>
        {
            inLobby = false;
            state = ClientState.ConnectedToMaster;
            SendMonoMessage("OnLeftLobby");
        });
        return true;
    }

    public static RoomInfo[] GetRoomList()
    {
        if (isOfflineMode || !inLobby) return new RoomInfo[0];
        return roomList.ToArray();
    }

    public static bool CreateRoom(string roomName)
    {
        return CreateRoom(roomName, null, null);
    }

    /// <summary>
    /// Unlike PUN, which lists the room in typedLobby, this stub ignores typedLobby. Its server
    /// keeps one lobby for each game version and region (see EnterMaster).
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (isOfflineMode)
        {
            if (currentRoom != null) { Debug.LogError("CreateRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
            EnterOfflineRoom(roomName, roomOptions, true);
            return true;
        }
        if (!CanEnterRoom("CreateRoom")) return false;
        Send(Op.CreateRoom, w => { w.Write(roomName ?? string.Empty); WriteRoomOptions(w, roomOptions); WriteLocalPlayer(w); }, true);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (isOfflineMode)
        {
            if (currentRoom != null) { Debug.LogError("JoinRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
            EnterOfflineRoom(roomName, null, true);
            return true;
        }
        if (!CanEnterRoom("JoinRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?"); return false; }
        Send(Op.JoinRoom, w => { w.Write(roomName); w.Write(false); WriteRoomOptions(w, null); WriteLocalPlayer(w); }, true);
        return true;
    }

    /// <summary>
    /// As in CreateRoom, typedLobby is ignored here, unlike PUN.
    /// </summary>
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (isOfflineMode)
        {
            if (currentRoom != null) { Debug.LogError("JoinOrCreateRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
            EnterOfflineRoom(roomName, roomOptions, true);
            return true;
        }
        if (!CanEnterRoom("JoinOrCreateRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinOrCreateRoom failed. A roomname is required. If you don't know one, how will you join?"); return false; }
        Send(Op.JoinRoom, w => { w.Write(roomName); w.Write(true); WriteRoomOptions(w, roomOptions); WriteLocalPlayer(w); }, true);
        return true;
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (isOfflineMode)
        {
            if (currentRoom != null) { Debug.LogError("JoinRandomRoom failed. In offline mode you still have to leave a room to enter another."); return false; }
            EnterOfflineRoom("offline room", null, true);
            return true;
        }
        if (!CanEnterRoom("JoinRandomRoom")) return false;
        Send(Op.JoinRandom, w => { w.WriteProps(ToProps(expectedCustomRoomProperties)); w.Write(expectedMaxPlayers); WriteLocalPlayer(w); }, true);
        return true;
    }

    /// <summary>
    /// This stub never reads becomeInactive, while PUN passes it to the server with the leave
    /// request.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (isOfflineMode)
        {
            currentRoom = null;
            SendMonoMessage("OnLeftRoom");
            return true;
        }
        if (currentRoom == null) { Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + connectionStateDetailed); return false; }
        if (state != ClientState.Disconnecting) state = ClientState.Leaving;
        leavingRoom = true;
        Send(Op.LeaveRoom, null, true);
        return true;
    }

    /// <summary>The server has taken this player out of the room: back on the master server.</summary>
    private static void LeftRoom()
    {
        leavingRoom = false;
        LeaveLocalRoom();
        SendMonoMessage("OnLeftRoom");
        if (state == ClientState.Disconnecting) return; // disconnecting: no way back to the master server
        Server = ServerConnection.MasterServer;
        state = ClientState.ConnectedToMaster;
        if (autoJoinLobby) Send(Op.JoinLobby, null, true);
        else SendMonoMessage("OnConnectedToMaster");
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (!inRoom || !isMasterClient || masterClientPlayer == null) return false;
        if (isOfflineMode) SwitchMasterClient(masterClientPlayer.ID);
        else Send(Op.SetMaster, w => w.Write(masterClientPlayer.ID), true);
        return true;
    }

    internal static void SwitchMasterClient(int playerId)
    {
        if (currentRoom == null || currentRoom.MasterClientId == playerId) return;
        PhotonPlayer p;
        if (!networkingPeer.mActors.TryGetValue(playerId, out p)) return;
        currentRoom.MasterClientId = playerId;
        SendMonoMessage("OnMasterClientSwitched", p);
    }

    public static PhotonPlayer GetPlayer(int ID) { return PhotonPlayer.Find(ID); }

    public static bool SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null) { customProperties = new Hashtable(); foreach (object k in localPlayer.CustomProperties.Keys) customProperties[k] = null; }
        localPlayer.SetCustomProperties(customProperties);
        return true;
    }

    private static bool CanEnterRoom(string what)
    {
        if (!peerConnected || Server != ServerConnection.MasterServer || currentRoom != null || state == ClientState.Joining || state == ClientState.Leaving)
        {
            Debug.LogError(what + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        state = ClientState.Joining;
        return true;
    }

    private static void RoomFailed(string callback, short code, string message)
    {
        state = inLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
        SendMonoMessage(callback, code, message);
    }

    /// <summary>Out of the room on this side: the other players go, and what was instantiated is cleaned up, as PUN
    /// does when the room's AutoCleanUp is on.</summary>
    private static void LeaveLocalRoom()
    {
        Room r = currentRoom;
        if (r == null) return;
        currentRoom = null;
        ChangeLocalID(-1);
        if (r.AutoCleanUp) LocalCleanupAnythingInstantiated();
    }

    private static void EnterOfflineRoom(string roomName, RoomOptions roomOptions, bool createdRoom)
    {
        currentRoom = new Room(roomName, roomOptions);
        ChangeLocalID(1);
        currentRoom.players.Add(localPlayer);
        currentRoom.MasterClientId = 1;
        if (createdRoom) SendMonoMessage("OnCreatedRoom");
        SendMonoMessage("OnJoinedRoom");
    }

    private static void ChangeLocalID(int newID)
    {
        networkingPeer.mActors.Clear();
        localPlayer.actorID = newID;
        if (newID > 0) networkingPeer.mActors[newID] = localPlayer;
    }

    #endregion

    #region instantiate, destroy, scenes

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    /// <summary>Loads the prefab with Resources.Load, gives its views new ids, and makes the copy as PUN does:
    /// the copy's views are registered with the instantiationData, then it gets OnPhotonInstantiate. The other
    /// clients make the same copy (players who join later too, from the room's cache).</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!connected || !inRoom)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        GameObject prefabGo = Resources.Load(prefabName) as GameObject;
        if (prefabGo == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        if (prefabGo.GetComponent<PhotonView>() == null)
        {
            Debug.LogError("Failed to Instantiate prefab:" + prefabName + ". Prefab must have a PhotonView component.");
            return null;
        }
        int[] viewIds = prefabGo.GetComponentsInChildren<PhotonView>(true).Select(v => AllocateViewID(localPlayer.ID)).ToArray();
        if (Online) Relay(Kind.Instantiate, Target.Others, 0, true, viewIds[0], new object[] { prefabName, position, rotation, group, viewIds, data });
        // The group goes to the other clients inside the instantiate payload. Unlike PUN, though,
        // no view here is given it as its interest group.
        return InstantiateWithIds(prefabGo, position, rotation, viewIds, localPlayer.ID, data);
    }

    /// <summary>The copy of the prefab whose views take these ids, owned by their creator.</summary>
    private static GameObject InstantiateWithIds(GameObject prefabGo, Vector3 position, Quaternion rotation, int[] viewIds, int creator, object[] data)
    {
        PhotonView[] views = prefabGo.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < views.Length; i++)
        {
            views[i].viewIdField = viewIds[i];
            views[i].ownerId = creator;
            views[i].instantiationId = viewIds[0];
            views[i].isRuntimeInstantiated = true;
            views[i].instantiationDataField = data;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefabGo, position, rotation);
        for (int i = 0; i < views.Length; i++)
        {
            views[i].viewIdField = 0;
            views[i].ownerId = 0;
            views[i].instantiationId = 0;
            views[i].isRuntimeInstantiated = false;
            views[i].instantiationDataField = null;
        }
        SendMessageTo(go, "OnPhotonInstantiate", new object[] { new PhotonMessageInfo(PhotonPlayer.Find(creator), ServerTimestamp, null) }, false);
        return go;
    }

    private static int AllocateViewID(int ownerId)
    {
        int owner = ownerId < 0 ? 0 : ownerId;
        while (true)
        {
            lastUsedViewSubId = lastUsedViewSubId % (PhotonView.MAX_VIEW_IDS - 1) + 1;
            int id = owner * PhotonView.MAX_VIEW_IDS + lastUsedViewSubId;
            if (!networkingPeer.photonViewList.ContainsKey(id)) return id;
        }
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView != null) Destroy(targetView.gameObject);
        else Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) { Debug.LogError("Destroy(targetGo) failed, cause targetGo is null."); return; }
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (view == null) { Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo); return; }
        if (!(view.isMine || isMasterClient) && !isOfflineMode)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
            return;
        }
        if (view.instantiationId < 1)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because it is missing a valid InstantiationId on view: " + view + ". Not Destroying GameObject or PhotonViews!");
            return;
        }
        if (Online)
        {
            // Out of the room's cache (its instantiation and buffered RPCs), then gone on the other clients.
            CleanCache(Kind.Any, 0, targetGo.GetComponentsInChildren<PhotonView>(true).Select(v => v.viewID).ToArray());
            Relay(Kind.Destroy, Target.Others, 0, false, view.viewID, null);
        }
        networkingPeer.RemoveInstantiatedGO(targetGo, false);
    }

    public static void DestroyAll()
    {
        if (!isMasterClient) { Debug.LogError("Couldn't call DestroyAll() as only the master client is allowed to call this."); return; }
        if (Online)
        {
            CleanCache(Kind.Any, 0, new int[0]);
            Relay(Kind.DestroyAll, Target.Others, 0, false, 0, null);
        }
        LocalCleanupAnythingInstantiated();
    }

    private static void LocalCleanupAnythingInstantiated()
    {
        var instantiated = new HashSet<GameObject>();
        foreach (PhotonView view in networkingPeer.photonViewList.Values.ToList())
        {
            if (view != null && view.isRuntimeInstantiated) instantiated.Add(view.gameObject);
        }
        foreach (GameObject go in instantiated) networkingPeer.RemoveInstantiatedGO(go, true);
        lastUsedViewSubId = 0;
    }

    /// <summary>Takes the buffered RPCs of the view (or those the player sent) out of the room's cache.</summary>
    public static void RemoveRPCs(PhotonView targetPhotonView)
    {
        if (Online && targetPhotonView != null) CleanCache(Kind.Rpc, 0, new[] { targetPhotonView.viewID });
    }

    public static void RemoveRPCs(PhotonPlayer targetPlayer)
    {
        if (Online && targetPlayer != null) CleanCache(Kind.Rpc, targetPlayer.ID, new int[0]);
    }

    /// <summary>As PUN: what arrives waits until the level is loaded (PhotonHandler resumes it), so that it
    /// finds the level's objects.</summary>
    public static void LoadLevel(string levelName)
    {
        isMessageQueueRunning = false;
        networkingPeer.loadingLevelAndPausedNetwork = true;
        SceneManager.LoadScene(levelName);
    }

    public static void LoadLevel(int levelNumber)
    {
        isMessageQueueRunning = false;
        networkingPeer.loadingLevelAndPausedNetwork = true;
        SceneManager.LoadScene(levelNumber);
    }

    #endregion

    #region RPC and messages

    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (!VerifyCanUseNetwork()) return;
        if (currentRoom == null) Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
        if (view.viewID < 1) Debug.LogError("Illegal view ID:" + view.viewID + " method: " + methodName + " GO:" + view.gameObject.name);
        bool buffered = target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered || target == PhotonTargets.AllBufferedViaServer;
        switch (target)
        {
            case PhotonTargets.Others:
            case PhotonTargets.OthersBuffered:
                SendRpc(view, methodName, Target.Others, 0, buffered, parameters);
                return;
            case PhotonTargets.MasterClient:
                if (isMasterClient) break;
                SendRpc(view, methodName, Target.MasterClient, 0, false, parameters);
                return;
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                // Sent back by the server to this client too; with no server (offline) it runs here.
                if (!Online) break;
                SendRpc(view, methodName, Target.All, 0, buffered, parameters);
                return;
            default:
                SendRpc(view, methodName, Target.Others, 0, buffered, parameters);
                break;
        }
        ExecuteRpc(view, methodName, parameters, localPlayer);
    }

    internal static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, object[] parameters)
    {
        if (!VerifyCanUseNetwork()) return;
        if (targetPlayer == null) { Debug.LogError("RPC - targetPlayer is null"); return; }
        if (targetPlayer == localPlayer) ExecuteRpc(view, methodName, parameters, localPlayer);
        else SendRpc(view, methodName, Target.Actor, targetPlayer.ID, false, parameters);
    }

    /// <summary>The RPC goes to the server for the other clients (in a room online; else there are none).</summary>
    private static void SendRpc(PhotonView view, string methodName, Target target, int actor, bool buffered, object[] parameters)
    {
        if (Online) Relay(Kind.Rpc, target, actor, buffered, view.viewID, new object[] { methodName, parameters ?? new object[0] });
    }

    private static bool VerifyCanUseNetwork()
    {
        if (connected) return true;
        Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
        return false;
    }

    /// <summary>Calls the [PunRPC] method of that name on each MonoBehaviour of the view's object, with the
    /// arguments and, where the method asks for it as its last parameter, a PhotonMessageInfo naming the sender.</summary>
    private static void ExecuteRpc(PhotonView view, string methodName, object[] args, PhotonPlayer sender)
    {
        if (args == null) args = new object[0];
        var info = new PhotonMessageInfo(sender, ServerTimestamp, view);
        int receivers = 0;
        foreach (UnityEngine.MonoBehaviour mb in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (mb == null) continue;
            foreach (MethodInfo mi in RpcMethods(mb.GetType()))
            {
                if (mi.Name != methodName) continue;
                ParameterInfo[] ps = mi.GetParameters();
                object[] callArgs = null;
                if (ps.Length == args.Length && TypesMatch(ps, args, args.Length)) callArgs = args;
                else if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) && TypesMatch(ps, args, args.Length))
                {
                    callArgs = new object[args.Length + 1];
                    Array.Copy(args, callArgs, args.Length);
                    callArgs[args.Length] = info;
                }
                else if (ps.Length == 1 && ps[0].ParameterType.IsArray && ps[0].ParameterType.IsAssignableFrom(args.GetType()))
                {
                    callArgs = new object[] { args }; // a method taking (params) object[] gets all the arguments
                }
                if (callArgs == null) continue;
                receivers++;
                object result = mi.Invoke(mb, callArgs);
                if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
                break;
            }
        }
        if (receivers == 0)
        {
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
        }
    }

    private static bool TypesMatch(ParameterInfo[] ps, object[] args, int count)
    {
        for (int i = 0; i < count; i++)
        {
            if (args[i] == null) continue;
            Type want = ps[i].ParameterType, have = args[i].GetType();
            if (want.IsAssignableFrom(have)) continue;
            if (want.IsEnum && Enum.GetUnderlyingType(want) == have) continue;
            return false;
        }
        return true;
    }

    private static readonly Dictionary<Type, List<MethodInfo>> rpcMethodCache = new Dictionary<Type, List<MethodInfo>>();

    private static List<MethodInfo> RpcMethods(Type type)
    {
        List<MethodInfo> list;
        if (rpcMethodCache.TryGetValue(type, out list)) return list;
        list = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(m => m.IsDefined(typeof(PunRPC), true)).ToList();
        rpcMethodCache[type] = list;
        return list;
    }

    /// <summary>From now on PUN's callbacks go only to the objects that hold a component of this type now.</summary>
    public static void CacheSendMonoMessageTargets(Type type)
    {
        if (type == null) type = SendMonoMessageTargetType;
        SendMonoMessageTargets = FindGameObjectsWithComponent(type);
    }

    private static HashSet<GameObject> FindGameObjectsWithComponent(Type type)
    {
        var set = new HashSet<GameObject>();
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(type))
        {
            var c = o as Component;
            if (c != null) set.Add(c.gameObject);
        }
        return set;
    }

    /// <summary>Sends a PUN callback by name to the game's objects, as PUN's SendMonoMessage does.</summary>
    internal static void SendMonoMessage(string methodName, params object[] parameters)
    {
        var targets = SendMonoMessageTargets != null ? SendMonoMessageTargets.ToList() : FindGameObjectsWithComponent(SendMonoMessageTargetType).ToList();
        object[] args = parameters != null && parameters.Length > 1 ? new object[] { parameters } : parameters;
        foreach (GameObject go in targets)
        {
            if (go != null) SendMessageTo(go, methodName, args ?? new object[0], true);
        }
    }

    /// <summary>GameObject.SendMessage with DontRequireReceiver: every component of the object that has a method
    /// of that name (taking the argument, or nothing) gets it.</summary>
    private static void SendMessageTo(GameObject go, string methodName, object[] args, bool dontRequireReceiver)
    {
        foreach (UnityEngine.MonoBehaviour mb in go.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (mb == null) continue;
            for (Type t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                MethodInfo mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && (m.GetParameters().Length == args.Length || m.GetParameters().Length == 0));
                if (mi == null) continue;
                object result;
                try { result = mi.Invoke(mb, mi.GetParameters().Length == 0 ? null : args); }
                catch (TargetInvocationException e) { Debug.WriteException(e.InnerException ?? e); break; }
                if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
                break;
            }
        }
    }

    #endregion

    #region the client's frame

    /// <summary>When the engine has torn the world down (tests), the handler object is gone without a message:
    /// the client starts afresh.</summary>
    private static void Sync()
    {
        if (!ReferenceEquals(PhotonHandler.SP, null) && PhotonHandler.SP == null)
        {
            PhotonHandler.SP = null;
            ResetLocalServer();
        }
    }

    internal static PhotonHandler EnsureHandler()
    {
        Sync();
        if (PhotonHandler.SP == null)
        {
            var go = new GameObject("PhotonMono");
            PhotonHandler.SP = go.AddComponent<PhotonHandler>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }
        return PhotonHandler.SP;
    }

    internal static void Enqueue(Action reply)
    {
        EnsureHandler();
        queued.Enqueue(reply);
    }

    /// <summary>Runs what this client queued for itself by this frame (what is queued while running waits a frame).</summary>
    internal static void RunQueued()
    {
        int n = queued.Count;
        for (int i = 0; i < n && queued.Count > 0; i++) queued.Dequeue()();
    }

    /// <summary>Back to the state at program start (when the world is torn down): the connection is closed.</summary>
    internal static void ResetLocalServer()
    {
        CloseConnection();
        queued.Clear();
        isOfflineMode = false;
        peerConnected = peerConnecting = false;
        state = ClientState.PeerCreated;
        inLobby = false;
        currentRoom = null;
        roomList.Clear();
        leavingRoom = false;
        ChangeLocalID(-1);
        localPlayer.CustomProperties = new Hashtable();
        localPlayer.TagObject = null;
        localPlayer.NickName = string.Empty;
        networkingPeer.photonViewList.Clear();
        networkingPeer.CloudRegion = CloudRegionCode.none;
        networkingPeer.AvailableRegions = null;
        networkingPeer.NameServerHost = networkingPeer.NameServerHost_abroad;
        SendMonoMessageTargets = null;
        lastUsedViewSubId = 0;
        isMessageQueueRunning = true;
        IsJustConnectToNameServer = false;
        PhotonHandler.BestRegionCodeCurrently = CloudRegionCode.none;
        PhotonHandler.BestRegionCodeInPreferences = CloudRegionCode.none;
    }

    #endregion
}
