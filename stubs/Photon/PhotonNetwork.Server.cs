// Stand-in for Photon (PUN classic): the client's connection to the Photon server stand-in (stubs/PhotonServer) at the
// address the environment variable PHOTON_SERVER names (host:port; by default this machine on Photon's TCP port 4530).
// What arrives is handled in the frame loop (PhotonHandler): the game's callbacks, RPCs, instantiations, destroys and
// serialize streams of the other clients. A reply to this client's own request is waited for in the frame (a few
// seconds at most), so the frame after a request sees its answer (for a change: that the server has made it) as it
// would in real time; what the other clients send is handled in the first frame after it has arrived.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;
using PhotonWire;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static partial class PhotonNetwork
{
    /// <summary>How long a frame waits for the server's reply before the connection counts as lost.</summary>
    private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(10);

    private sealed class Connection
    {
        public TcpClient Tcp;
        public NetworkStream Stream;
        public readonly Queue<byte[]> Incoming = new Queue<byte[]>();
        public int Requests, Replies;
        public bool Ended;
    }

    private static Connection connection;
    private static float lastSerialize, lastQuickSerialize;

    /// <summary>In a room on the server (not offline): what is done here goes to the other clients too.</summary>
    private static bool Online { get { return !isOfflineMode && connection != null && currentRoom != null; } }

    /// <summary>The server's address: PHOTON_SERVER (host:port), else this machine on Photon's TCP port.</summary>
    private static string ServerAddress
    {
        get
        {
            string address = Environment.GetEnvironmentVariable("PHOTON_SERVER");
            return string.IsNullOrEmpty(address) ? "localhost:" + Frame.DefaultPort : address;
        }
    }

    /// <summary>Stand-in API (not PUN's), for the start's "drop": the server drops this client, which sees its
    /// connection lost (OnConnectionFail, then OnDisconnectedFromPhoton).</summary>
    public static void DropConnection()
    {
        Send(Op.Drop, null, true);
    }

    #region the connection

    private static bool OpenConnection()
    {
        CloseConnection();
        string address = ServerAddress;
        int colon = address.LastIndexOf(':');
        var tcp = new TcpClient { NoDelay = true };
        try
        {
            if (!tcp.ConnectAsync(address.Substring(0, colon), int.Parse(address.Substring(colon + 1))).Wait(TimeSpan.FromSeconds(5)))
                throw new TimeoutException();
        }
        catch (Exception e)
        {
            tcp.Dispose();
            Debug.LogWarning("Connect to the Photon server at " + address + " failed: " + (e.InnerException ?? e).Message);
            return false;
        }
        var c = new Connection { Tcp = tcp, Stream = tcp.GetStream() };
        connection = c;
        new Thread(() => ReadConnection(c)) { IsBackground = true, Name = "Photon connection" }.Start();
        return true;
    }

    private static void ReadConnection(Connection c)
    {
        try
        {
            byte[] frame;
            while ((frame = Frame.Read(c.Stream)) != null)
            {
                lock (c)
                {
                    c.Incoming.Enqueue(frame);
                    if (frame[0] >= (byte)Op.LobbyJoined && frame[0] < (byte)Op.RoomList) c.Replies++;
                    Monitor.PulseAll(c);
                }
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        lock (c)
        {
            c.Ended = true;
            Monitor.PulseAll(c);
        }
    }

    private static void CloseConnection()
    {
        if (connection == null) return;
        connection.Tcp.Close();
        connection = null;
    }

    /// <summary>Sends an operation to the server (nothing when not connected).</summary>
    private static void Send(Op op, Action<BinaryWriter> fields, bool expectsReply = false)
    {
        Connection c = connection;
        if (c == null) return;
        byte[] frame = Frame.Make(op, fields);
        if (expectsReply) lock (c) c.Requests++;
        try { c.Stream.Write(frame, 0, frame.Length); }
        catch (IOException) { } // the reading side sees the connection end
        catch (ObjectDisposedException) { }
    }

    private static void Relay(Kind kind, Target target, int actor, bool buffered, int viewId, object payload)
    {
        byte[] data = Protocol.Serialize(payload);
        Send(Op.Relay, w => { w.Write((byte)kind); w.Write((byte)target); w.Write(actor); w.Write(buffered); w.Write(viewId); w.WriteBlob(data); });
    }

    private static void CleanCache(Kind kind, int actor, int[] viewIds)
    {
        Send(Op.CleanCache, w => { w.Write((byte)kind); w.Write(actor); w.Write(viewIds.Length); foreach (int id in viewIds) w.Write(id); });
    }

    /// <summary>Handles what the server sent by now (first waiting for the replies this client asked for), then
    /// sends the serialize streams that are due.</summary>
    internal static void ReceiveFromServer()
    {
        Connection c = connection;
        if (c != null && isMessageQueueRunning)
        {
            bool timedOut = false;
            lock (c)
            {
                DateTime until = DateTime.UtcNow + ReplyTimeout;
                while (c.Replies < c.Requests && !c.Ended && !timedOut)
                {
                    Monitor.Wait(c, TimeSpan.FromMilliseconds(100));
                    timedOut = DateTime.UtcNow > until;
                }
            }
            while (connection == c && isMessageQueueRunning)
            {
                byte[] frame;
                lock (c)
                {
                    if (c.Incoming.Count == 0) break;
                    frame = c.Incoming.Dequeue();
                }
                Handle(new BinaryReader(new MemoryStream(frame)));
            }
            bool ended;
            lock (c) ended = (c.Ended || timedOut) && c.Incoming.Count == 0;
            if (ended && connection == c) ConnectionLost();
        }
        SerializeViews();
    }

    /// <summary>The connection ended without this client asking: PUN's lost connection.</summary>
    private static void ConnectionLost()
    {
        CloseConnection();
        LeaveLocalRoom();
        leavingRoom = false;
        inLobby = false;
        peerConnected = false;
        peerConnecting = false;
        state = ClientState.Disconnected;
        SendMonoMessage("OnConnectionFail", DisconnectCause.DisconnectByServerTimeout);
        SendMonoMessage("OnDisconnectedFromPhoton");
    }

    #endregion

    #region what the server sends

    private static void Handle(BinaryReader r)
    {
        Op op = (Op)r.ReadByte();
        switch (op)
        {
            case Op.LobbyJoined:
                roomList = ReadRoomList(r);
                inLobby = true;
                state = ClientState.JoinedLobby;
                SendMonoMessage("OnJoinedLobby");
                SendMonoMessage("OnReceivedRoomListUpdate");
                return;
            case Op.RoomList:
                roomList = ReadRoomList(r);
                if (inLobby) SendMonoMessage("OnReceivedRoomListUpdate");
                return;
            case Op.Joined:
                JoinedRoom(r);
                return;
            case Op.JoinFailed:
                Op request = (Op)r.ReadByte();
                short code = r.ReadInt16();
                string message = r.ReadString();
                RoomFailed(request == Op.CreateRoom ? "OnPhotonCreateRoomFailed" : request == Op.JoinRandom ? "OnPhotonRandomJoinFailed" : "OnPhotonJoinRoomFailed", code, message);
                return;
            case Op.Left:
                LeftRoom();
                return;
        }
        if (currentRoom == null) return;
        switch (op)
        {
            case Op.PlayerJoined:
                PhotonPlayer joined = ReadPlayer(r);
                currentRoom.players.Add(joined);
                SendMonoMessage("OnPhotonPlayerConnected", joined);
                break;
            case Op.PlayerLeft:
                PlayerLeft(r.ReadInt32(), r.ReadInt32());
                break;
            case Op.RoomPropsChanged:
                Hashtable roomProps = FromProps(r.ReadProps());
                Merge(currentRoom.CustomProperties, roomProps);
                SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", roomProps);
                break;
            case Op.RoomFlagsChanged:
                currentRoom.SetFlags(r.ReadBoolean(), r.ReadBoolean(), r.ReadByte(), r.ReadBoolean());
                break;
            case Op.PlayerPropsChanged:
                PhotonPlayer changed = PhotonPlayer.Find(r.ReadInt32());
                Hashtable playerProps = FromProps(r.ReadProps());
                if (changed == null) break;
                Merge(changed.CustomProperties, playerProps);
                SendMonoMessage("OnPhotonPlayerPropertiesChanged", changed, playerProps);
                break;
            case Op.NickChanged:
                PhotonPlayer named = PhotonPlayer.Find(r.ReadInt32());
                string nick = r.ReadString();
                if (named == null) break;
                named.nickName = nick;
                // The name is one of the player's properties in Photon (key 255): its change is heard as one.
                SendMonoMessage("OnPhotonPlayerPropertiesChanged", named, new Hashtable { { (byte)255, nick } });
                break;
            case Op.MasterChanged:
                SwitchMasterClient(r.ReadInt32());
                break;
            case Op.Relayed:
                Relayed((Kind)r.ReadByte(), r.ReadInt32(), r.ReadInt32(), Protocol.Deserialize(r.ReadBlob()));
                break;
        }
    }

    private static List<RoomInfo> ReadRoomList(BinaryReader r)
    {
        var list = new List<RoomInfo>();
        int n = r.ReadInt32();
        for (int i = 0; i < n; i++) list.Add(new RoomInfo(r.ReadString(), r.ReadInt32(), r.ReadByte(), FromProps(r.ReadProps())));
        return list;
    }

    private static PhotonPlayer ReadPlayer(BinaryReader r)
    {
        var player = new PhotonPlayer(false, r.ReadInt32(), r.ReadString()) { CustomProperties = FromProps(r.ReadProps()) };
        networkingPeer.mActors[player.ID] = player;
        return player;
    }

    /// <summary>The server's answer to a create or join: the room as it is, its players, this player's number.</summary>
    private static void JoinedRoom(BinaryReader r)
    {
        bool created = r.ReadBoolean();
        var room = new Room(r.ReadString(), null);
        room.SetFlags(r.ReadBoolean(), r.ReadBoolean(), r.ReadByte(), r.ReadBoolean());
        Merge(room.CustomProperties, FromProps(r.ReadProps()));
        room.MasterClientId = r.ReadInt32();
        ChangeLocalID(r.ReadInt32());
        int n = r.ReadInt32();
        for (int i = 0; i < n; i++)
        {
            PhotonPlayer player = ReadPlayer(r);
            if (player.ID == localPlayer.ID) networkingPeer.mActors[player.ID] = player = localPlayer;
            room.players.Add(player);
        }
        currentRoom = room;
        inLobby = false;
        Server = ServerConnection.GameServer;
        state = ClientState.Joined;
        if (created) SendMonoMessage("OnCreatedRoom");
        SendMonoMessage("OnJoinedRoom");
    }

    /// <summary>Another player has left: the new master client first (if it was that player), so that the game, which
    /// hears of the leaver next (its own PUN addition), can hand the leaver's objects to it; then the objects the
    /// leaver made go if the room cleans up, then the player.</summary>
    private static void PlayerLeft(int actor, int master)
    {
        PhotonPlayer player;
        if (!networkingPeer.mActors.TryGetValue(actor, out player)) return;
        SwitchMasterClient(master);
        SendMonoMessage("OnPhotonPlayerDisconnectedBeforeDestroy", player);
        if (currentRoom.AutoCleanUp)
        {
            var created = networkingPeer.photonViewList.Values.Where(v => v != null && v.isRuntimeInstantiated && v.CreatorActorNr == actor).Select(v => v.gameObject).Distinct().ToList();
            foreach (GameObject go in created) networkingPeer.RemoveInstantiatedGO(go, true);
        }
        networkingPeer.mActors.Remove(actor);
        currentRoom.players.Remove(player);
        SendMonoMessage("OnPhotonPlayerDisconnected", player);
    }

    /// <summary>What another client of the room sent: an RPC, an instantiation, a destroy or a serialize stream.</summary>
    private static void Relayed(Kind kind, int sender, int viewId, object payload)
    {
        PhotonView view = networkingPeer.GetPhotonView(viewId);
        PhotonPlayer from = PhotonPlayer.Find(sender);
        switch (kind)
        {
            case Kind.Rpc:
                object[] rpc = (object[])payload;
                if (view == null) Debug.LogWarning("Received RPC \"" + rpc[0] + "\" for viewID " + viewId + " but this PhotonView does not exist!");
                else ExecuteRpc(view, (string)rpc[0], (object[])rpc[1], from);
                break;
            case Kind.Instantiate:
                object[] made = (object[])payload;
                GameObject prefabGo = Resources.Load((string)made[0]) as GameObject;
                if (prefabGo == null) Debug.LogError("Failed to Instantiate prefab: " + made[0] + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
                else InstantiateWithIds(prefabGo, (Vector3)made[1], (Quaternion)made[2], (int[])made[4], sender, (object[])made[5]);
                break;
            case Kind.Destroy:
                if (view != null) networkingPeer.RemoveInstantiatedGO(view.gameObject, true);
                break;
            case Kind.DestroyAll:
                LocalCleanupAnythingInstantiated();
                break;
            case Kind.Serialize:
                if (view == null) break;
                var stream = new PhotonStream(false, (object[])payload);
                var info = new PhotonMessageInfo(from, ServerTimestamp, view);
                foreach (Component observed in view.ObservedComponents) CallSerializeView(observed, stream, info);
                break;
        }
    }

    #endregion

    #region what this client sends

    /// <summary>Writes the observed components of this client's views (the active ones that may serialize) at the send
    /// rate (views marked isQuickSerialize at theirs) and sends the streams to the others of the room.</summary>
    private static void SerializeViews()
    {
        if (!Online || currentRoom.PlayerCount < 2) return;
        float now = Time.realtimeSinceStartup;
        bool normal = now < lastSerialize || now - lastSerialize >= 1f / sendRateOnSerialize - 0.0001f;
        bool quick = now < lastQuickSerialize || now - lastQuickSerialize >= 1f / sendRateOnQuickSerialize - 0.0001f;
        if (normal) lastSerialize = now;
        if (quick) lastQuickSerialize = now;
        if (!normal && !quick) return;
        foreach (PhotonView view in networkingPeer.photonViewList.Values.ToList())
        {
            if (view == null || !(view.isQuickSerialize ? quick : normal) || !view.isMine || !view.IsCanSerializeView
                || view.ObservedComponents.Count == 0 || !view.gameObject.activeInHierarchy) continue;
            var stream = new PhotonStream(true, null);
            var info = new PhotonMessageInfo(localPlayer, ServerTimestamp, view);
            foreach (Component observed in view.ObservedComponents) CallSerializeView(observed, stream, info);
            if (stream.Count > 0) Relay(Kind.Serialize, Target.Others, 0, false, view.viewID, stream.ToArray());
        }
    }

    private static readonly Dictionary<Type, MethodInfo> serializeMethods = new Dictionary<Type, MethodInfo>();

    private static void CallSerializeView(Component observed, PhotonStream stream, PhotonMessageInfo info)
    {
        if (observed == null) return;
        MethodInfo method;
        Type type = observed.GetType();
        if (!serializeMethods.TryGetValue(type, out method))
        {
            serializeMethods[type] = method = type.GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
        }
        if (method != null) method.Invoke(observed, new object[] { stream, info });
    }

    private static void WriteRoomOptions(BinaryWriter w, RoomOptions options)
    {
        if (options == null) options = new RoomOptions();
        w.Write(options.MaxPlayers);
        w.Write(options.IsOpen);
        w.Write(options.IsVisible);
        w.Write(options.CleanupCacheOnLeave);
        string[] listed = options.CustomRoomPropertiesForLobby ?? new string[0];
        w.Write(listed.Length);
        foreach (string key in listed) w.WriteBlob(Protocol.Serialize(key));
        w.WriteProps(ToProps(options.CustomRoomProperties));
    }

    /// <summary>The local player's name and properties, sent with each join.</summary>
    private static void WriteLocalPlayer(BinaryWriter w)
    {
        w.Write(localPlayer.NickName ?? string.Empty);
        w.WriteProps(ToProps(localPlayer.CustomProperties));
    }

    internal static void SendRoomFlags(Room room)
    {
        if (Online && room == currentRoom) Send(Op.SetRoomFlags, w => { w.Write(room.IsOpen); w.Write(room.IsVisible); w.Write((byte)room.MaxPlayers); w.Write(room.AutoCleanUp); }, true);
    }

    internal static void SendRoomProperties(Room room, Hashtable changes)
    {
        if (Online && room == currentRoom) Send(Op.SetRoomProps, w => w.WriteProps(ToProps(changes)), true);
    }

    internal static void SendPlayerProperties(PhotonPlayer player, Hashtable changes)
    {
        if (Online && player == localPlayer) Send(Op.SetPlayerProps, w => w.WriteProps(ToProps(changes)), true);
    }

    internal static void SendNickName(PhotonPlayer player)
    {
        if (Online && player == localPlayer) Send(Op.SetNick, w => w.Write(player.NickName), true);
    }

    #endregion

    #region properties

    private static Props ToProps(Hashtable table)
    {
        var props = new Props();
        if (table != null)
            foreach (var kv in table) props.Add(new KeyValuePair<byte[], byte[]>(Protocol.Serialize(kv.Key), Protocol.Serialize(kv.Value)));
        return props;
    }

    private static Hashtable FromProps(Props props)
    {
        var table = new Hashtable();
        foreach (var kv in props) table[Protocol.Deserialize(kv.Key)] = Protocol.Deserialize(kv.Value);
        return table;
    }

    /// <summary>Merges the changes into the properties; a key set to null is removed, as Photon does.</summary>
    internal static void Merge(Hashtable properties, Hashtable changes)
    {
        if (ReferenceEquals(properties, changes))
        {
            foreach (object key in changes.Where(kv => kv.Value == null).Select(kv => kv.Key).ToList()) properties.Remove(key);
            return;
        }
        foreach (var kv in changes)
        {
            if (kv.Value == null) properties.Remove(kv.Key);
            else properties[kv.Key] = kv.Value;
        }
    }

    #endregion
}
