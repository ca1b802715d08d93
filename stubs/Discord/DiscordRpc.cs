// Stand-in for the Discord RPC wrapper (DiscordRpc): Discord is not running here; the presence is kept and no callback fires.
public partial class DiscordRpc
{
    public delegate void ReadyCallback(ref DiscordUser connectedUser);
    public delegate void DisconnectedCallback(int errorCode, string message);
    public delegate void ErrorCallback(int errorCode, string message);
    public delegate void JoinCallback(string secret);
    public delegate void SpectateCallback(string secret);
    public delegate void RequestCallback(ref DiscordUser request);

    public struct EventHandlers
    {
        public ReadyCallback readyCallback;
        public DisconnectedCallback disconnectedCallback;
        public ErrorCallback errorCallback;
        public JoinCallback joinCallback;
        public SpectateCallback spectateCallback;
        public RequestCallback requestCallback;
    }

    public partial class RichPresence
    {
        public string state;
        public string details;
        public long startTimestamp;
        public long endTimestamp;
        public string largeImageKey;
        public string largeImageText;
        public string smallImageKey;
        public string smallImageText;
        public string partyId;
        public int partySize;
        public int partyMax;
        public string matchSecret;
        public string joinSecret;
        public string spectateSecret;
        public bool instance;

        internal RichPresence Copy() { return (RichPresence)MemberwiseClone(); }
    }

    public struct DiscordUser
    {
        public string userId;
        public string username;
        public string discriminator;
        public string avatar;
    }

    public enum Reply { No = 0, Yes = 1, Ignore = 2 }

    /// <summary>The presence last sent (a copy), or null when cleared or shut down.</summary>
    public static RichPresence CurrentPresence { get; private set; }

    public static void Initialize(string applicationId, ref EventHandlers handlers, bool autoRegister, string optionalSteamId) { }

    public static void Shutdown() { CurrentPresence = null; }

    public static void RunCallbacks() { }

    public static void UpdatePresence(RichPresence presence)
    {
        CurrentPresence = presence.Copy();
    }

    public static void ClearPresence() { CurrentPresence = null; }

    public static void Respond(string userId, Reply reply) { }
}
