namespace Solvenex
{
    /// <summary>
    /// Static registry of the network controllers. Each registers itself in its Awake:
    /// the platform lobby controller (NetworkGameLobbyCtrl or a subclass), the Photon lobby
    /// controller and the sensitive word filter. Everything else reads them from here.
    /// </summary>
    public static class NetworkMgr
    {
        public static NetworkGameLobbyCtrl gameLobbyCtrl;

        public static PunGameLobbyCtrl punGameLobbyCtrl;

        public static SensitiveWordFilterCtrl sensitiveWordFilter;
    }
}
