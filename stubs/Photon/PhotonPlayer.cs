// Stand-in for Photon (PUN classic): PhotonPlayer, the players of the room (the local one's changes go to the server).
using Hashtable = ExitGames.Client.Photon.Hashtable;

public partial class PhotonPlayer
{
    internal int actorID = -1;
    internal string nickName = string.Empty;

    public readonly bool IsLocal;
    public object TagObject;
    public Hashtable CustomProperties { get; internal set; }

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        CustomProperties = new Hashtable();
        IsLocal = isLocal;
        this.actorID = actorID;
        nickName = name;
    }

    public int ID { get { return actorID; } }

    public string NickName
    {
        get { return nickName; }
        set
        {
            if (!IsLocal || value == nickName) return;
            nickName = value;
            PhotonNetwork.SendNickName(this);
        }
    }

    public bool IsMasterClient { get { return PhotonNetwork.masterClient == this; } }
    public bool isMasterClient { get { return IsMasterClient; } }

    /// <summary>Merges the given properties (a null value removes its key), sends them to the server for the other
    /// players and fires OnPhotonPlayerPropertiesChanged here.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        PhotonNetwork.Merge(CustomProperties, propertiesToSet);
        PhotonNetwork.SendPlayerProperties(this, propertiesToSet);
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
        }
    }

    public static PhotonPlayer Find(int ID)
    {
        foreach (var p in PhotonNetwork.playerList) if (p.ID == ID) return p;
        return null;
    }

    public override string ToString() { return string.Format("#{0:00} '{1}'", ID, NickName); }
}
