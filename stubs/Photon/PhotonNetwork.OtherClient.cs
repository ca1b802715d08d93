// Stand-in for Photon (PUN classic): another client in the current room brought in by a test's own call, without
// the server (offline rooms too), as the server would announce a joining player.
using System.Linq;

public static partial class PhotonNetwork
{
    /// <summary>A player of another client joins the current room (the next actor number); it gets OnPhotonPlayerConnected.</summary>
    public static PhotonPlayer JoinOtherClient(string nickName)
    {
        int id = networkingPeer.mActors.Keys.DefaultIfEmpty(0).Max() + 1;
        PhotonPlayer other = new PhotonPlayer(false, id, nickName);
        networkingPeer.mActors[id] = other;
        currentRoom.players.Add(other);
        SendMonoMessage("OnPhotonPlayerConnected", other);
        return other;
    }
}
