// Stand-in for Steamworks.NET: SteamMatchmaking, lobbies with their data, members and chat, kept in a folder that every
// start on this machine shares (STEAM_LOBBY_DIR, by default "steam-lobbies" in the temp folder), one file a lobby; what
// another start changes in a lobby this user is in comes as Steam's callbacks. Replies come a frame later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;

namespace Steamworks
{
    public static partial class SteamMatchmaking
    {
        private class Lobby
        {
            public ulong owner;
            public List<ulong> members = new List<ulong>();
            public Dictionary<ulong, string> names = new Dictionary<ulong, string>();
            public Dictionary<string, string> data = new Dictionary<string, string>();
            /// <summary>The chat's last messages (sender, body in base64); the first one kept has the id chatFirst.</summary>
            public List<KeyValuePair<ulong, string>> chat = new List<KeyValuePair<ulong, string>>();
            public int chatFirst;
            public int memberLimit;
            public bool joinable = true;
        }

        private const int ChatKept = 100;
        private static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>The lobbies this user is in, as this start last saw them (to tell what the others changed).</summary>
        private static readonly Dictionary<ulong, Lobby> seen = new Dictionary<ulong, Lobby>();

        private static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("STEAM_LOBBY_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "steam-lobbies") : dir;
            }
        }

        private static string PathOf(CSteamID lobby) { return Path.Combine(Folder, lobby.m_SteamID + ".json"); }

        private static Lobby Load(CSteamID id)
        {
            try { return JsonSerializer.Deserialize<Lobby>(File.ReadAllText(PathOf(id)), json); }
            catch (IOException) { return null; } // not there (or gone)
        }

        /// <summary>Writes the lobby (null: deletes it) whole, so that a start reading it never sees half of it.</summary>
        private static void Save(CSteamID id, Lobby lobby)
        {
            if (lobby == null) { File.Delete(PathOf(id)); seen.Remove(id.m_SteamID); return; }
            string temp = PathOf(id) + "." + Environment.ProcessId;
            File.WriteAllText(temp, JsonSerializer.Serialize(lobby, json));
            File.Move(temp, PathOf(id), true);
            if (lobby.members.Contains(SteamUser.GetSteamID().m_SteamID)) seen[id.m_SteamID] = lobby;
            else seen.Remove(id.m_SteamID);
        }

        /// <summary>Runs a change of the shared lobbies with the folder locked against the other starts.</summary>
        private static T Change<T>(Func<T> change)
        {
            Directory.CreateDirectory(Folder);
            while (true)
            {
                FileStream lockFile;
                try { lockFile = new FileStream(Path.Combine(Folder, ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
                catch (IOException) { Thread.Sleep(1); continue; }
                using (lockFile) return change();
            }
        }

        /// <summary>Lobby ids go on from the last one made in the folder.</summary>
        private static CSteamID NextLobbyId()
        {
            string counter = Path.Combine(Folder, ".last");
            uint last;
            uint.TryParse(File.Exists(counter) ? File.ReadAllText(counter) : "", out last);
            File.WriteAllText(counter, (++last).ToString());
            return new CSteamID(new AccountID_t(last), CSteamID.k_EChatInstanceFlagLobby, EUniverse.k_EUniversePublic, EAccountType.k_EAccountTypeChat);
        }

        private static ulong Me { get { return SteamUser.GetSteamID().m_SteamID; } }

        /// <summary>
        /// The lobby type is ignored: a private lobby here can be joined by its id, unlike Steam,
        /// where only an invite lets a user in.
        /// </summary>
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            return SteamAPI.Call(() => Change(() =>
            {
                CSteamID id = NextLobbyId();
                var lobby = new Lobby { owner = Me, memberLimit = cMaxMembers };
                lobby.members.Add(Me);
                lobby.names[Me] = SteamUser.PersonaName;
                Save(id, lobby);
                Console.WriteLine("[Steam] lobby " + id.m_SteamID + " made (a friend's start joins it with +connect_lobby " + id.m_SteamID + ")");
                return new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = id.m_SteamID };
            }));
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            return SteamAPI.Call(() => Change(() =>
            {
                Lobby lobby = Load(steamIDLobby);
                var response = EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
                if (lobby == null) response = EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
                else if (!lobby.members.Contains(Me))
                {
                    if (!lobby.joinable) response = EChatRoomEnterResponse.k_EChatRoomEnterResponseNotAllowed;
                    else if (lobby.memberLimit > 0 && lobby.members.Count >= lobby.memberLimit) response = EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
                    else
                    {
                        lobby.members.Add(Me);
                        lobby.names[Me] = SteamUser.PersonaName;
                        Save(steamIDLobby, lobby);
                    }
                }
                return new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = (uint)response };
            }));
        }

        /// <summary>Out of the lobby: the last member closes it; the owner's leaving makes the next member the owner.</summary>
        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            Change(() =>
            {
                Lobby lobby = Load(steamIDLobby);
                seen.Remove(steamIDLobby.m_SteamID);
                if (lobby == null || !lobby.members.Remove(Me)) return false;
                if (lobby.members.Count == 0) lobby = null;
                else if (lobby.owner == Me) lobby.owner = lobby.members[0];
                Save(steamIDLobby, lobby);
                return true;
            });
        }

        /// <summary>
        /// This gives any lobby's owner, unlike Steam, which gives Nil to a user who is not a
        /// member of the lobby.
        /// </summary>
        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            Lobby lobby = Load(steamIDLobby);
            return lobby != null ? new CSteamID(lobby.owner) : CSteamID.Nil;
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            Lobby lobby = Load(steamIDLobby);
            return lobby != null ? lobby.members.Count : 0;
        }

        /// <summary>Only the owner sets the lobby's data, limit and joinability.</summary>
        private static bool ChangeAsOwner(CSteamID steamIDLobby, Action<Lobby> change)
        {
            return Change(() =>
            {
                Lobby lobby = Load(steamIDLobby);
                if (lobby == null || lobby.owner != Me) return false;
                change(lobby);
                Save(steamIDLobby, lobby);
                return true;
            });
        }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            if (!ChangeAsOwner(steamIDLobby, lobby => lobby.data[pchKey] = pchValue)) return false;
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_ulSteamIDMember = steamIDLobby.m_SteamID, m_bSuccess = 1 });
            return true;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            Lobby lobby = Load(steamIDLobby);
            string value;
            if (lobby != null && lobby.data.TryGetValue(pchKey, out value)) return value;
            return string.Empty;
        }

        public static bool RequestLobbyData(CSteamID steamIDLobby)
        {
            if (steamIDLobby == CSteamID.Nil) return false;
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_ulSteamIDMember = steamIDLobby.m_SteamID, m_bSuccess = (byte)(Load(steamIDLobby) != null ? 1 : 0) });
            return true;
        }

        public static bool SetLobbyJoinable(CSteamID steamIDLobby, bool bLobbyJoinable)
        {
            return ChangeAsOwner(steamIDLobby, lobby => lobby.joinable = bLobbyJoinable);
        }

        public static bool SetLobbyMemberLimit(CSteamID steamIDLobby, int cMaxMembers)
        {
            return ChangeAsOwner(steamIDLobby, lobby => lobby.memberLimit = cMaxMembers);
        }

        /// <summary>The message goes to every member, the sender too, as LobbyChatMsg_t.</summary>
        public static bool SendLobbyChatMsg(CSteamID steamIDLobby, byte[] pvMsgBody, int cubMsgBody)
        {
            // No size limit is checked here, unlike Steam, which refuses a message over 4 KB.
            int chatId = Change(() =>
            {
                Lobby lobby = Load(steamIDLobby);
                if (lobby == null || !lobby.members.Contains(Me)) return -1;
                lobby.chat.Add(new KeyValuePair<ulong, string>(Me, Convert.ToBase64String(pvMsgBody, 0, cubMsgBody)));
                if (lobby.chat.Count > ChatKept) { lobby.chat.RemoveAt(0); lobby.chatFirst++; }
                Save(steamIDLobby, lobby);
                return lobby.chatFirst + lobby.chat.Count - 1;
            });
            if (chatId < 0) return false;
            SteamAPI.Post(new LobbyChatMsg_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_ulSteamIDUser = Me, m_eChatEntryType = (byte)EChatEntryType.k_EChatEntryTypeChatMsg, m_iChatID = (uint)chatId });
            return true;
        }

        public static int GetLobbyChatEntry(CSteamID steamIDLobby, int iChatID, out CSteamID pSteamIDUser, byte[] pvData, int cubData, out EChatEntryType peChatEntryType)
        {
            pSteamIDUser = CSteamID.Nil;
            peChatEntryType = EChatEntryType.k_EChatEntryTypeInvalid;
            Lobby lobby = Load(steamIDLobby);
            if (lobby == null || iChatID < lobby.chatFirst || iChatID >= lobby.chatFirst + lobby.chat.Count) return 0;
            var entry = lobby.chat[iChatID - lobby.chatFirst];
            byte[] body = Convert.FromBase64String(entry.Value);
            pSteamIDUser = new CSteamID(entry.Key);
            peChatEntryType = EChatEntryType.k_EChatEntryTypeChatMsg;
            int n = Math.Min(Math.Min(body.Length, cubData), pvData.Length);
            Array.Copy(body, pvData, n);
            return n;
        }

        /// <summary>A member's name as the lobbies this user is in know it (null if none does).</summary>
        internal static string NameOf(CSteamID user)
        {
            foreach (Lobby lobby in seen.Values)
            {
                string name;
                if (lobby.names.TryGetValue(user.m_SteamID, out name)) return name;
            }
            return null;
        }

        /// <summary>What the other starts changed in the lobbies this user is in, as Steam's callbacks: the data, members
        /// who came or went, chat messages.</summary>
        internal static void Poll()
        {
            foreach (ulong id in seen.Keys.ToList())
            {
                Lobby before = seen[id], now = Load(new CSteamID(id));
                if (now == null || !now.members.Contains(Me)) { seen.Remove(id); continue; }
                seen[id] = now;
                if (!now.data.OrderBy(kv => kv.Key).SequenceEqual(before.data.OrderBy(kv => kv.Key)))
                    SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = id, m_ulSteamIDMember = id, m_bSuccess = 1 });
                foreach (ulong member in now.members.Except(before.members))
                    SteamAPI.Post(new LobbyChatUpdate_t { m_ulSteamIDLobby = id, m_ulSteamIDUserChanged = member, m_ulSteamIDMakingChange = member, m_rgfChatMemberStateChange = 1 /* entered */ });
                foreach (ulong member in before.members.Except(now.members))
                    SteamAPI.Post(new LobbyChatUpdate_t { m_ulSteamIDLobby = id, m_ulSteamIDUserChanged = member, m_ulSteamIDMakingChange = member, m_rgfChatMemberStateChange = 2 /* left */ });
                for (int chatId = Math.Max(before.chatFirst + before.chat.Count, now.chatFirst); chatId < now.chatFirst + now.chat.Count; chatId++)
                {
                    ulong sender = now.chat[chatId - now.chatFirst].Key;
                    if (sender != Me)
                        SteamAPI.Post(new LobbyChatMsg_t { m_ulSteamIDLobby = id, m_ulSteamIDUser = sender, m_eChatEntryType = (byte)EChatEntryType.k_EChatEntryTypeChatMsg, m_iChatID = (uint)chatId });
                }
            }
        }

        /// <summary>The session ends: this user leaves its lobbies, as Steam does when the game closes.</summary>
        internal static void Clear()
        {
            foreach (ulong id in seen.Keys.ToList()) LeaveLobby(new CSteamID(id));
            seen.Clear();
        }
    }
}
