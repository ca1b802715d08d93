// Stand-in for Photon (PUN classic): RoomInfo (a room of the lobby's list), Room (the room this client is in: its changes
// go to the server), RoomOptions, TypedLobby.
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public partial class RoomInfo
{
    protected string nameField;
    protected byte maxPlayersField;
    protected bool openField = true;
    protected bool visibleField = true;
    protected Hashtable customPropertiesField = new Hashtable();
    internal List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal string[] propertiesListedInLobby = new string[0];
    /// <summary>A listed room's player count (the list holds no players); -1 for the room this client is in.</summary>
    private readonly int listedPlayerCount = -1;

    protected RoomInfo() { }

    /// <summary>A room as the lobby's list shows it: only the properties listed in the lobby.</summary>
    internal RoomInfo(string name, int playerCount, byte maxPlayers, Hashtable listedProperties)
    {
        nameField = name;
        listedPlayerCount = playerCount;
        maxPlayersField = maxPlayers;
        customPropertiesField = listedProperties;
    }

    public string Name { get { return nameField; } }
    public int PlayerCount { get { return listedPlayerCount >= 0 ? listedPlayerCount : players.Count; } }
    public bool IsOpen { get { return openField; } set { openField = value; } }
    public bool IsVisible { get { return visibleField; } set { visibleField = value; } }
    public Hashtable CustomProperties { get { return customPropertiesField; } }

    public int MaxPlayers
    {
        get { return maxPlayersField; }
        set { maxPlayersField = (byte)value; }
    }

    public override string ToString() { return string.Format("Room: '{0}' {1}/{2} players.", Name, PlayerCount, MaxPlayers); }
}

public partial class Room : RoomInfo
{
    internal Room(string roomName, RoomOptions options)
    {
        nameField = roomName;
        if (options == null) options = new RoomOptions();
        maxPlayersField = options.MaxPlayers;
        visibleField = options.IsVisible;
        openField = options.IsOpen;
        autoCleanUp = options.CleanupCacheOnLeave;
        if (options.CustomRoomProperties != null)
        {
            foreach (var kv in options.CustomRoomProperties) customPropertiesField[kv.Key] = kv.Value;
        }
        if (options.CustomRoomPropertiesForLobby != null) propertiesListedInLobby = options.CustomRoomPropertiesForLobby;
    }

    public int MasterClientId { get; internal set; }

    private bool autoCleanUp;

    // Set on the room this client is in, these go to the server and to the other players (and the lobby's list).
    public new bool IsOpen { get { return openField; } set { openField = value; PhotonNetwork.SendRoomFlags(this); } }
    public new bool IsVisible { get { return visibleField; } set { visibleField = value; PhotonNetwork.SendRoomFlags(this); } }
    public new int MaxPlayers { get { return maxPlayersField; } set { maxPlayersField = (byte)value; PhotonNetwork.SendRoomFlags(this); } }
    public bool AutoCleanUp { get { return autoCleanUp; } set { autoCleanUp = value; PhotonNetwork.SendRoomFlags(this); } }

    /// <summary>The room's flags as the server sent them.</summary>
    internal void SetFlags(bool open, bool visible, byte maxPlayers, bool cleanUp)
    {
        openField = open;
        visibleField = visible;
        maxPlayersField = maxPlayers;
        autoCleanUp = cleanUp;
    }

    /// <summary>Merges the given properties into the room's (a null value removes its key), fires
    /// OnPhotonCustomRoomPropertiesChanged here and sends them to the server for the other players.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        PhotonNetwork.Merge(customPropertiesField, propertiesToSet);
        PhotonNetwork.SendRoomProperties(this, propertiesToSet);
        PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
    }
}

public partial class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
    public bool CleanupCacheOnLeave = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public partial class TypedLobby
{
    public string Name;
    public static readonly TypedLobby Default = new TypedLobby();
    public TypedLobby() { Name = string.Empty; }
}
