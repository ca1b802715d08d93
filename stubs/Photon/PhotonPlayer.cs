// Stand-in for Photon (PUN classic): PhotonPlayer, the players of the room (here only the local one).
using Hashtable = ExitGames.Client.Photon.Hashtable;

public partial class PhotonPlayer
{
    internal int actorID = -1;
    private string nickName = string.Empty;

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
        set { if (IsLocal) nickName = value; }
    }

    public bool IsMasterClient { get { return PhotonNetwork.masterClient == this; } }
    public bool isMasterClient { get { return IsMasterClient; } }

    /// <summary>Merges the given properties and fires OnPhotonPlayerPropertiesChanged, as the server echoes them.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        if (!ReferenceEquals(propertiesToSet, CustomProperties))
        {
            foreach (var kv in propertiesToSet) CustomProperties[kv.Key] = kv.Value;
        }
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
