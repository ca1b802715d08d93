// Stand-in for the Photon server (the cloud's master and game servers): a relay on this machine. It keeps each lobby's
// room list, the rooms with their players, actor numbers, master client and properties, and relays what one client
// of a room sends to the others, keeping the buffered messages (RPCs, instantiations) for players who join later.
// Run: dotnet run --project stubs/PhotonServer [-- PORT [PARENT_PID]] (port 0 takes a free one; the port is printed).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PhotonWire;

static class Program
{
    static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : Frame.DefaultPort;
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("[photon server] listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        if (args.Length > 1) EndWith(int.Parse(args[1]));
        var server = new Server();
        while (true) server.Serve(listener.AcceptTcpClient());
    }

    /// <summary>A server started by a test run ends with that run.</summary>
    static void EndWith(int pid)
    {
        new Thread(() =>
        {
            while (true)
            {
                Thread.Sleep(500);
                try { if (Process.GetProcessById(pid).HasExited) break; }
                catch (ArgumentException) { break; }
            }
            Environment.Exit(0);
        }) { IsBackground = true }.Start();
    }
}

/// <summary>A client's connection: the lobby it is on (game version and region), its room and player there.</summary>
class Conn
{
    public TcpClient Tcp;
    public Stream Stream;
    public int Number;
    public string Lobby = "";
    public bool InLobby;
    public Room Room;
    public int Actor;
    public string Nick = "";
    public Props Props = new Props();
}

class Cached
{
    public Kind Kind;
    public int Sender, View;
    public byte[] Frame;
}

class Room
{
    public string Lobby, Name;
    public byte MaxPlayers;
    public bool Open, Visible, CleanUp;
    public List<byte[]> ListedKeys = new List<byte[]>();
    public Props Props = new Props();
    public readonly List<Conn> Players = new List<Conn>();
    public int Master, LastActor;
    public readonly List<Cached> Cache = new List<Cached>();

    public bool Full { get { return MaxPlayers > 0 && Players.Count >= MaxPlayers; } }
    /// <summary>The lobby lists the rooms that are open, visible and not full.</summary>
    public bool InList { get { return Open && Visible && !Full; } }
}

class Server
{
    readonly object gate = new object();
    readonly List<Room> rooms = new List<Room>();
    readonly List<Conn> conns = new List<Conn>();
    int lastConn;

    public void Serve(TcpClient tcp)
    {
        tcp.NoDelay = true;
        var c = new Conn { Tcp = tcp, Stream = tcp.GetStream() };
        lock (gate) { c.Number = ++lastConn; conns.Add(c); }
        Log(c, "connected");
        new Thread(() => Read(c)) { IsBackground = true }.Start();
    }

    void Read(Conn c)
    {
        try
        {
            byte[] frame;
            while ((frame = Frame.Read(c.Stream)) != null)
            {
                lock (gate)
                {
                    if (!Handle(c, new BinaryReader(new MemoryStream(frame)))) break;
                }
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        lock (gate)
        {
            Leave(c);
            conns.Remove(c);
            c.Tcp.Close();
        }
        Log(c, "gone");
    }

    /// <summary>Handles one operation; false when the client is to be dropped.</summary>
    bool Handle(Conn c, BinaryReader r)
    {
        Room room = c.Room;
        Op op = (Op)r.ReadByte();
        switch (op)
        {
            case Op.Master:
                c.Lobby = r.ReadString();
                break;
            case Op.JoinLobby:
                c.InLobby = true;
                Send(c, Frame.Make(Op.LobbyJoined, w => WriteList(w, c.Lobby)));
                break;
            case Op.LeaveLobby:
                c.InLobby = false;
                break;
            case Op.CreateRoom:
                Enter(c, r, r.ReadString(), true, true);
                break;
            case Op.JoinRoom:
                Enter(c, r, r.ReadString(), r.ReadBoolean(), false);
                break;
            case Op.JoinRandom:
                EnterRandom(c, r);
                break;
            case Op.LeaveRoom:
                Leave(c);
                Send(c, Frame.Make(Op.Left, null));
                break;
            case Op.SetRoomProps:
                Props roomProps = r.ReadProps();
                if (room == null) break;
                room.Props.Merge(roomProps);
                ToRoom(room, c, Frame.Make(Op.RoomPropsChanged, w => w.WriteProps(roomProps)));
                ListChanged(room.Lobby);
                break;
            case Op.SetRoomFlags:
                if (room == null) break;
                room.Open = r.ReadBoolean();
                room.Visible = r.ReadBoolean();
                room.MaxPlayers = r.ReadByte();
                room.CleanUp = r.ReadBoolean();
                ToRoom(room, c, Frame.Make(Op.RoomFlagsChanged, w => WriteFlags(w, room)));
                ListChanged(room.Lobby);
                break;
            case Op.SetPlayerProps:
                Props playerProps = r.ReadProps();
                c.Props.Merge(playerProps);
                if (room != null) ToRoom(room, c, Frame.Make(Op.PlayerPropsChanged, w => { w.Write(c.Actor); w.WriteProps(playerProps); }));
                break;
            case Op.SetNick:
                c.Nick = r.ReadString();
                if (room != null) ToRoom(room, c, Frame.Make(Op.NickChanged, w => { w.Write(c.Actor); w.Write(c.Nick); }));
                break;
            case Op.SetMaster:
                int master = r.ReadInt32();
                if (room == null || room.Master != c.Actor || !room.Players.Any(p => p.Actor == master)) break;
                room.Master = master;
                ToRoom(room, null, Frame.Make(Op.MasterChanged, w => w.Write(master)));
                break;
            case Op.Relay:
                Relay(c, r);
                break;
            case Op.CleanCache:
                var kind = (Kind)r.ReadByte();
                int sender = r.ReadInt32();
                int[] views = new int[r.ReadInt32()];
                for (int i = 0; i < views.Length; i++) views[i] = r.ReadInt32();
                if (room != null)
                    room.Cache.RemoveAll(x => (kind == Kind.Any || x.Kind == kind) && (sender == 0 || x.Sender == sender) && (views.Length == 0 || views.Contains(x.View)));
                break;
            case Op.Drop:
                Log(c, "dropped");
                return false;
        }
        if (op >= Op.SetRoomProps && op <= Op.SetMaster) Send(c, Frame.Make(Op.Done, null));
        return true;
    }

    /// <summary>Creates or joins a room by name, answering as Photon does when it can't.</summary>
    void Enter(Conn c, BinaryReader r, string name, bool create, bool mustBeNew)
    {
        var made = new Room { Lobby = c.Lobby, Name = string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString() : name, MaxPlayers = r.ReadByte(), Open = r.ReadBoolean(), Visible = r.ReadBoolean(), CleanUp = r.ReadBoolean() };
        int listed = r.ReadInt32();
        for (int i = 0; i < listed; i++) made.ListedKeys.Add(r.ReadBlob());
        made.Props = r.ReadProps();
        string nick = r.ReadString();
        Props props = r.ReadProps();
        Room room = rooms.FirstOrDefault(x => x.Lobby == c.Lobby && x.Name == made.Name);
        if (room != null && mustBeNew) Fail(c, Op.CreateRoom, 32766, "A game with the specified id already exist.");
        else if (room == null && !create) Fail(c, Op.JoinRoom, 32758, "Game does not exist");
        else if (room != null && !room.Open) Fail(c, Op.JoinRoom, 32764, "Game closed");
        else if (room != null && room.Full) Fail(c, Op.JoinRoom, 32765, "Game full");
        else
        {
            if (room == null) rooms.Add(room = made);
            Join(c, room, nick, props, room == made);
        }
    }

    /// <summary>Joins the first listed room of this lobby that has the properties and size asked for.</summary>
    void EnterRandom(Conn c, BinaryReader r)
    {
        Props expected = r.ReadProps();
        byte max = r.ReadByte();
        string nick = r.ReadString();
        Props props = r.ReadProps();
        Room room = rooms.FirstOrDefault(x => x.Lobby == c.Lobby && x.InList && (max == 0 || x.MaxPlayers == max)
            && expected.All(kv => x.Props.Get(kv.Key) is byte[] v && Props.Same(v, kv.Value)));
        if (room == null) Fail(c, Op.JoinRandom, 32760, "No match found");
        else Join(c, room, nick, props, false);
    }

    void Fail(Conn c, Op op, short code, string message)
    {
        Send(c, Frame.Make(Op.JoinFailed, w => { w.Write((byte)op); w.Write(code); w.Write(message); }));
    }

    /// <summary>The player gets the next actor number and the room as it is, then what the room's cache holds; the
    /// others hear of the new player; the first player is the master client.</summary>
    void Join(Conn c, Room room, string nick, Props props, bool created)
    {
        c.Room = room;
        c.Actor = ++room.LastActor;
        c.Nick = nick;
        c.Props = props;
        c.InLobby = false;
        room.Players.Add(c);
        if (room.Players.Count == 1) room.Master = c.Actor;
        Log(c, (created ? "created" : "joined") + " room '" + room.Name + "' as actor " + c.Actor);
        Send(c, Frame.Make(Op.Joined, w =>
        {
            w.Write(created);
            w.Write(room.Name);
            WriteFlags(w, room);
            w.WriteProps(room.Props);
            w.Write(room.Master);
            w.Write(c.Actor);
            w.Write(room.Players.Count);
            foreach (Conn p in room.Players) { w.Write(p.Actor); w.Write(p.Nick); w.WriteProps(p.Props); }
        }));
        ToRoom(room, c, Frame.Make(Op.PlayerJoined, w => { w.Write(c.Actor); w.Write(c.Nick); w.WriteProps(c.Props); }));
        foreach (Cached cached in room.Cache) Send(c, cached.Frame);
        ListChanged(room.Lobby);
    }

    /// <summary>Takes the player out of its room: an empty room is closed; the master's leaving makes the next player
    /// (in the order they joined) the master; with CleanUp the leaver's buffered messages go.</summary>
    void Leave(Conn c)
    {
        Room room = c.Room;
        if (room == null) return;
        c.Room = null;
        room.Players.Remove(c);
        Log(c, "left room '" + room.Name + "'");
        if (room.Players.Count == 0) rooms.Remove(room);
        else
        {
            if (room.Master == c.Actor) room.Master = room.Players[0].Actor;
            if (room.CleanUp) room.Cache.RemoveAll(x => x.Sender == c.Actor);
            ToRoom(room, null, Frame.Make(Op.PlayerLeft, w => { w.Write(c.Actor); w.Write(room.Master); }));
        }
        ListChanged(room.Lobby);
    }

    /// <summary>Passes a game message on to the players the sender names, keeping it for later joiners if asked.</summary>
    void Relay(Conn c, BinaryReader r)
    {
        var kind = (Kind)r.ReadByte();
        var target = (Target)r.ReadByte();
        int actor = r.ReadInt32();
        bool buffered = r.ReadBoolean();
        int view = r.ReadInt32();
        byte[] payload = r.ReadBlob();
        Room room = c.Room;
        if (room == null) return;
        byte[] frame = Frame.Make(Op.Relayed, w => { w.Write((byte)kind); w.Write(c.Actor); w.Write(view); w.WriteBlob(payload); });
        if (buffered) room.Cache.Add(new Cached { Kind = kind, Sender = c.Actor, View = view, Frame = frame });
        foreach (Conn p in room.Players)
        {
            if (target == Target.All || (target == Target.Others && p != c) || (target == Target.MasterClient && p.Actor == room.Master)
                || (target == Target.Actor && p.Actor == actor))
                Send(p, frame);
        }
    }

    static void WriteFlags(BinaryWriter w, Room room)
    {
        w.Write(room.Open);
        w.Write(room.Visible);
        w.Write(room.MaxPlayers);
        w.Write(room.CleanUp);
    }

    /// <summary>The listed rooms of a lobby: name, players, size and the properties listed in the lobby.</summary>
    void WriteList(BinaryWriter w, string lobby)
    {
        var listed = rooms.Where(x => x.Lobby == lobby && x.InList).ToList();
        w.Write(listed.Count);
        foreach (Room room in listed)
        {
            w.Write(room.Name);
            w.Write(room.Players.Count);
            w.Write(room.MaxPlayers);
            var props = new Props();
            props.AddRange(room.Props.Where(kv => room.ListedKeys.Any(k => Props.Same(k, kv.Key))));
            w.WriteProps(props);
        }
    }

    void ListChanged(string lobby)
    {
        byte[] frame = Frame.Make(Op.RoomList, w => WriteList(w, lobby));
        foreach (Conn c in conns) if (c.InLobby && c.Lobby == lobby) Send(c, frame);
    }

    /// <summary>To every player of the room but the one left out (null: to all).</summary>
    void ToRoom(Room room, Conn except, byte[] frame)
    {
        foreach (Conn p in room.Players) if (p != except) Send(p, frame);
    }

    static void Send(Conn c, byte[] frame)
    {
        try { c.Stream.Write(frame, 0, frame.Length); }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
    }

    static void Log(Conn c, string what)
    {
        Console.WriteLine("[photon server] client " + c.Number + " " + what);
    }
}
