// Stand-in for Steamworks.NET: the Steam client API on this machine, one local user (id and name from the
// environment variables STEAM_USER_ID and STEAM_USER_NAME, its language from STEAM_LANGUAGE, "english" by default), lobbies shared by the starts on this machine (SteamMatchmaking), stats and remote files kept under the data folder; DLC not owned.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public static partial class SteamAPI
    {
        private static readonly Queue<Action> queued = new Queue<Action>();
        private static ulong lastCall;
        internal static readonly List<Action> onShutdown = new List<Action>();

        /// <summary>Starts a session with nothing in it yet but the account's stored stats.</summary>
        public static bool Init()
        {
            Shutdown();
            SteamUserStats.Load();
            return true;
        }

        /// <summary>Delivers the callbacks and call results due by now, with what other starts changed in this user's
        /// lobbies (ones raised while delivering wait a frame).</summary>
        public static void RunCallbacks()
        {
            SteamMatchmaking.Poll();
            int n = queued.Count;
            for (int i = 0; i < n && queued.Count > 0; i++) queued.Dequeue()();
        }

        /// <summary>Ends the session: this user leaves its lobbies and stops recording; the stats, registered callbacks and pending replies of this run are gone.</summary>
        public static void Shutdown()
        {
            queued.Clear();
            foreach (Action clear in onShutdown) clear();
            SteamMatchmaking.Clear();
            SteamUser.StopVoiceRecording();
            SteamUserStats.Clear();
            SteamFriends.OverlayPage = null;
        }

        internal static void Post<T>(T callback)
        {
            queued.Enqueue(() => Callback<T>.Dispatch(callback));
        }

        internal static SteamAPICall_t Call<T>(Func<T> result)
        {
            var call = new SteamAPICall_t(++lastCall);
            queued.Enqueue(() => CallResult<T>.Dispatch(call, result()));
            return call;
        }
    }

    public static partial class SteamUser
    {
        internal static uint AccountId
        {
            get
            {
                uint id;
                return uint.TryParse(Environment.GetEnvironmentVariable("STEAM_USER_ID"), out id) && id != 0 ? id : 1u;
            }
        }

        internal static string PersonaName
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("STEAM_USER_NAME");
                return string.IsNullOrEmpty(name) ? "Player" : name;
            }
        }

        public static CSteamID GetSteamID()
        {
            return new CSteamID(new AccountID_t(AccountId), 1, EUniverse.k_EUniversePublic, EAccountType.k_EAccountTypeIndividual);
        }

    }

    public static partial class SteamApps
    {
        /// <summary>DLC is not owned here.</summary>
        public static bool BIsDlcInstalled(AppId_t appID) { return false; }
        public static string GetCurrentGameLanguage() { return SteamUtils.Language; }
    }

    public static partial class SteamUtils
    {
        internal static string Language { get { return Environment.GetEnvironmentVariable("STEAM_LANGUAGE") ?? "english"; } }
        public static string GetSteamUILanguage() { return Language; }
        public static string GetIPCountry() { return "US"; }
        // No avatar images are set for anyone.
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight) { pnWidth = 0; pnHeight = 0; return false; }
        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) { return false; }
    }

    public static partial class SteamFriends
    {
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend == SteamUser.GetSteamID()) return SteamUser.PersonaName;
            return SteamMatchmaking.NameOf(steamIDFriend) ?? "[unknown]"; // a member of a lobby this user is in
        }

        public static int GetLargeFriendAvatar(CSteamID steamIDFriend) { return 0; }

        /// <summary>Stand-in: the overlay page last opened ("Friends", "friendadd <id>", ...); nothing is shown,
        /// the start's log says which page it is.</summary>
        public static string OverlayPage { get; internal set; }

        public static void ActivateGameOverlay(string pchDialog) { OpenOverlay(pchDialog); }
        public static void ActivateGameOverlayToUser(string pchDialog, CSteamID steamID) { OpenOverlay(pchDialog + " " + steamID.GetAccountID().m_AccountID); }

        private static void OpenOverlay(string page)
        {
            OverlayPage = page;
            Console.WriteLine("[Steam overlay] " + page);
        }
    }

    public static partial class SteamUserStats
    {
        private static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        private static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        private static readonly List<string> unlockedSinceStore = new List<string>();

        public static bool RequestCurrentStats()
        {
            SteamAPI.Post(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK, m_steamIDUser = SteamUser.GetSteamID() });
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            bool had;
            if (!achievements.TryGetValue(pchName, out had) || !had) unlockedSinceStore.Add(pchName);
            achievements[pchName] = true;
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            stats[pchName] = nData;
            return true;
        }

        public static bool StoreStats()
        {
            Save();
            SteamAPI.Post(new UserStatsStored_t { m_eResult = EResult.k_EResultOK });
            foreach (string name in unlockedSinceStore)
            {
                SteamAPI.Post(new UserAchievementStored_t { m_rgchAchievementName = name });
            }
            unlockedSinceStore.Clear();
            return true;
        }

        internal static void Clear() { achievements.Clear(); stats.Clear(); unlockedSinceStore.Clear(); }
    }

    /// <summary>Steam Cloud files of the signed-in account, kept in a folder of its own under the game's data folder.</summary>
    public static partial class SteamRemoteStorage
    {
        private static string PathOf(string file)
        {
            string dir = Path.Combine(Application.persistentDataPath, "SteamRemoteStorage", SteamUser.AccountId.ToString()); // each account has its own cloud
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, file);
        }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            if (pvData == null || cubData < 0 || cubData > pvData.Length) return false;
            byte[] data = new byte[cubData];
            Array.Copy(pvData, data, cubData);
            File.WriteAllBytes(PathOf(pchFile), data);
            return true;
        }

        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            string path = PathOf(pchFile);
            if (!File.Exists(path)) return 0;
            byte[] data = File.ReadAllBytes(path);
            int n = Math.Min(Math.Min(data.Length, cubDataToRead), pvData.Length);
            Array.Copy(data, pvData, n);
            return n;
        }
    }

    /// <summary>The in-game browser: nothing is shown and no page is fetched; no browser ever becomes ready.</summary>
    public static partial class SteamHTMLSurface
    {
        public static bool Init() { return true; }
        public static SteamAPICall_t CreateBrowser(string pchUserAgent, string pchUserCSS) { return SteamAPICall_t.Invalid; }
        public static void RemoveBrowser(HHTMLBrowser unBrowserHandle) { }
        public static void SetSize(HHTMLBrowser unBrowserHandle, uint unWidth, uint unHeight) { }
        public static void LoadURL(HHTMLBrowser unBrowserHandle, string pchURL, string pchPostData) { }
        public static void MouseMove(HHTMLBrowser unBrowserHandle, int x, int y) { }
        public static void MouseWheel(HHTMLBrowser unBrowserHandle, int nDelta) { }
        public static void MouseDown(HHTMLBrowser unBrowserHandle, EHTMLMouseButton eMouseButton) { }
        public static void MouseUp(HHTMLBrowser unBrowserHandle, EHTMLMouseButton eMouseButton) { }
        public static void MouseDoubleClick(HHTMLBrowser unBrowserHandle, EHTMLMouseButton eMouseButton) { }
    }
}
