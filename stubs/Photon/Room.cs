// Stand-in for Photon (PUN classic): RoomInfo, Room, RoomOptions, TypedLobby: the rooms this program made.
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

    public string Name { get { return nameField; } }
    public int PlayerCount { get { return players.Count; } }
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
        AutoCleanUp = options.CleanupCacheOnLeave;
        if (options.CustomRoomProperties != null)
        {
            foreach (var kv in options.CustomRoomProperties) customPropertiesField[kv.Key] = kv.Value;
        }
        if (options.CustomRoomPropertiesForLobby != null) propertiesListedInLobby = options.CustomRoomPropertiesForLobby;
    }

    public int MasterClientId { get; internal set; }
    public bool AutoCleanUp { get; set; }

    /// <summary>Merges the given properties into the room's and fires OnPhotonCustomRoomPropertiesChanged.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        if (!ReferenceEquals(propertiesToSet, customPropertiesField))
        {
            foreach (var kv in propertiesToSet) customPropertiesField[kv.Key] = kv.Value;
        }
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
