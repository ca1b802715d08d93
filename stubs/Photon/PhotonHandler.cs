// Stand-in for Photon (PUN classic, as this game modified it): PhotonHandler, the kept object that handles what the server sent each frame and pings regions.
using UnityEngine;

public partial class PhotonHandler : UnityEngine.MonoBehaviour
{
    /// <summary>This game's addition: set when a region ping pass is over.</summary>
    public bool isPingOver;

    internal static PhotonHandler SP;

    private static CloudRegionCode bestRegionInPreferences = CloudRegionCode.none;

    public static CloudRegionCode BestRegionCodeCurrently = CloudRegionCode.none;

    public static CloudRegionCode BestRegionCodeInPreferences
    {
        get { return bestRegionInPreferences; }
        set { bestRegionInPreferences = value; }
    }

    /// <summary>Pings the regions the name server listed: the one server on this machine stands for each and answers at
    /// once; the pass ends next frame.</summary>
    public static void PingAvailableRegions()
    {
        PhotonHandler handler = PhotonNetwork.photonMono;
        handler.isPingOver = false;
        PhotonNetwork.Enqueue(() =>
        {
            var regions = PhotonNetwork.networkingPeer.AvailableRegions;
            if (regions != null)
            {
                Region best = null;
                foreach (Region r in regions)
                {
                    r.Ping = 1;
                    if (best == null) best = r;
                }
                if (best != null) BestRegionCodeCurrently = best.Code;
            }
            handler.isPingOver = true;
        });
    }

    protected void Update()
    {
        if (PhotonNetwork.networkingPeer.loadingLevelAndPausedNetwork && !UnityEngine.SceneManagement.SceneManager.IsLoading)
            PhotonNetwork.networkingPeer.NewSceneLoaded();
        PhotonNetwork.RunQueued();
        PhotonNetwork.ReceiveFromServer();
    }

    /// <summary>The handler lives for the whole run; when the engine tears the world down it goes, and the
    /// client starts afresh with it (its connection closed).</summary>
    protected void OnDestroy()
    {
        if (SP == this)
        {
            SP = null;
            PhotonNetwork.ResetLocalServer();
        }
    }
}

/// <summary>PUN's helper for the active scene's name and build index.</summary>
public partial class SceneManagerHelper
{
    public static string ActiveSceneName { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }
    public static int ActiveSceneBuildIndex { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex; } }
}
