// Stand-in for Steamworks.NET: the ids, handles, enums and callback structs the game names.
using System;

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3 }
    public enum EChatRoomEnterResponse { k_EChatRoomEnterResponseSuccess = 1, k_EChatRoomEnterResponseDoesntExist = 2, k_EChatRoomEnterResponseNotAllowed = 3, k_EChatRoomEnterResponseFull = 4, k_EChatRoomEnterResponseError = 5 }
    public enum ELobbyType { k_ELobbyTypePrivate = 0, k_ELobbyTypeFriendsOnly = 1, k_ELobbyTypePublic = 2, k_ELobbyTypeInvisible = 3 }
    public enum EChatEntryType { k_EChatEntryTypeInvalid = 0, k_EChatEntryTypeChatMsg = 1 }
    public enum EVoiceResult { k_EVoiceResultOK = 0, k_EVoiceResultNotInitialized = 1, k_EVoiceResultNotRecording = 2, k_EVoiceResultNoData = 3, k_EVoiceResultBufferTooSmall = 4 }
    public enum EUniverse { k_EUniverseInvalid = 0, k_EUniversePublic = 1 }
    /// <summary>
    /// Empty in this stub; the Steamworks.NET enum names left, right and middle buttons.
    /// </summary>
    public enum EHTMLMouseButton { }
    public enum EAccountType { k_EAccountTypeInvalid = 0, k_EAccountTypeIndividual = 1, k_EAccountTypeChat = 7 }

    public partial struct AccountID_t : IEquatable<AccountID_t>
    {
        /// <summary>
        /// Unlike Steamworks.NET's, this stub's id has no == or != operators and no conversions to
        /// or from uint.
        /// </summary>
        public uint m_AccountID;
        public AccountID_t(uint value) { m_AccountID = value; }
        public bool Equals(AccountID_t other) { return m_AccountID == other.m_AccountID; }
        public override string ToString() { return m_AccountID.ToString(); }
    }

    public partial struct AppId_t
    {
        /// <summary>
        /// Steamworks.NET's AppId_t also has an Invalid value and == and != operators; this stub
        /// has neither.
        /// </summary>
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public partial struct SteamAPICall_t
    {
        /// <summary>
        /// With no ToString override, this stub's call handle prints as its type name, where
        /// Steamworks.NET prints the number.
        /// </summary>
        public ulong m_SteamAPICall;
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
        public static bool operator ==(SteamAPICall_t x, SteamAPICall_t y) { return x.m_SteamAPICall == y.m_SteamAPICall; }
        public static bool operator !=(SteamAPICall_t x, SteamAPICall_t y) { return !(x == y); }
        public override bool Equals(object other) { return other is SteamAPICall_t && this == (SteamAPICall_t)other; }
        public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
    }

    public partial struct HHTMLBrowser
    {
        public uint m_HHTMLBrowser;
        public static readonly HHTMLBrowser Invalid = new HHTMLBrowser(0);
        public HHTMLBrowser(uint value) { m_HHTMLBrowser = value; }
        public static bool operator ==(HHTMLBrowser x, HHTMLBrowser y) { return x.m_HHTMLBrowser == y.m_HHTMLBrowser; }
        public static bool operator !=(HHTMLBrowser x, HHTMLBrowser y) { return !(x == y); }
        public override bool Equals(object other) { return other is HHTMLBrowser && this == (HHTMLBrowser)other; }
        public override int GetHashCode() { return m_HHTMLBrowser.GetHashCode(); }
        public override string ToString() { return m_HHTMLBrowser.ToString(); }
    }

    /// <summary>A 64-bit Steam id: account id (32 bits), instance (20), account type (4), universe (8).</summary>
    public partial struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;
        public static readonly CSteamID Nil = new CSteamID();
        internal const uint k_EChatInstanceFlagLobby = 0x000FFFFF + 1 >> 3;

        public CSteamID(ulong ulSteamID) { m_SteamID = ulSteamID; }

        public CSteamID(AccountID_t unAccountID, uint unAccountInstance, EUniverse eUniverse, EAccountType eAccountType)
        {
            m_SteamID = unAccountID.m_AccountID | ((ulong)(unAccountInstance & 0xFFFFF) << 32) | ((ulong)((uint)eAccountType & 0xF) << 52) | ((ulong)((uint)eUniverse & 0xFF) << 56);
        }

        public AccountID_t GetAccountID() { return new AccountID_t((uint)(m_SteamID & 0xFFFFFFFF)); }
        private uint Instance { get { return (uint)((m_SteamID >> 32) & 0xFFFFF); } }
        private EAccountType AccountType { get { return (EAccountType)((m_SteamID >> 52) & 0xF); } }
        private EUniverse Universe { get { return (EUniverse)((m_SteamID >> 56) & 0xFF); } }

        public bool IsLobby() { return AccountType == EAccountType.k_EAccountTypeChat && (Instance & k_EChatInstanceFlagLobby) != 0; }

        /// <summary>
        /// Steamworks.NET also rejects account types and universes outside its ranges and checks
        /// clan and game server ids, which this stub does not.
        /// </summary>
        public bool IsValid()
        {
            if (AccountType == EAccountType.k_EAccountTypeInvalid || Universe == EUniverse.k_EUniverseInvalid) return false;
            if (AccountType == EAccountType.k_EAccountTypeIndividual && (GetAccountID().m_AccountID == 0 || Instance > 4)) return false;
            if (AccountType == EAccountType.k_EAccountTypeChat && GetAccountID().m_AccountID == 0) return false;
            return true;
        }

        public static bool operator ==(CSteamID x, CSteamID y) { return x.m_SteamID == y.m_SteamID; }
        public static bool operator !=(CSteamID x, CSteamID y) { return !(x == y); }
        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public override bool Equals(object other) { return other is CSteamID && this == (CSteamID)other; }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public partial struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    public partial struct LobbyEnter_t { public ulong m_ulSteamIDLobby; public uint m_rgfChatPermissions; public bool m_bLocked; public uint m_EChatRoomEnterResponse; }
    public partial struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDMember; public byte m_bSuccess; }
    public partial struct LobbyChatUpdate_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDUserChanged; public ulong m_ulSteamIDMakingChange; public uint m_rgfChatMemberStateChange; }
    public partial struct LobbyChatMsg_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDUser; public byte m_eChatEntryType; public uint m_iChatID; }
    public partial struct LobbyInvite_t { public ulong m_ulSteamIDUser; public ulong m_ulSteamIDLobby; public ulong m_ulGameID; }
    public partial struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; public CSteamID m_steamIDFriend; }
    public partial struct GameOverlayActivated_t { public byte m_bActive; }
    public partial struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; public CSteamID m_steamIDUser; }
    public partial struct UserStatsStored_t { public ulong m_nGameID; public EResult m_eResult; }
    public partial struct UserAchievementStored_t { public ulong m_nGameID; public bool m_bGroupAchievement; public string m_rgchAchievementName; public uint m_nCurProgress; public uint m_nMaxProgress; }
    public partial struct HTML_BrowserReady_t { public const int k_iCallback = 4501; public HHTMLBrowser unBrowserHandle; }
    public partial struct HTML_NeedsPaint_t { public HHTMLBrowser unBrowserHandle; public IntPtr pBGRA; public uint unWide; public uint unTall; }
}
