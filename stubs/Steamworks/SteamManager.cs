// Stand-in for Steamworks.NET: SteamManager, the kept object that starts the Steam API and runs its callbacks each frame.
using UnityEngine;

public partial class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    private bool m_bInitialized;

    private static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            return s_instance;
        }
    }

    public static bool Initialized { get { return Instance.m_bInitialized; } }

    protected virtual void Awake()
    {
        if (s_instance != null && s_instance != this) { Destroy(gameObject); return; }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        // Init runs at once here; Steamworks.NET's SteamManager first checks
        // RestartAppIfNecessary.
        m_bInitialized = Steamworks.SteamAPI.Init();
    }

    protected virtual void OnDestroy()
    {
        if (s_instance != this) return;
        s_instance = null;
        if (!m_bInitialized) return;
        Steamworks.SteamAPI.Shutdown();
    }

    protected virtual void Update()
    {
        if (!m_bInitialized) return;
        Steamworks.SteamAPI.RunCallbacks();
    }
}
