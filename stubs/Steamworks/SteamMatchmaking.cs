// Stand-in for Steamworks.NET: SteamMatchmaking, lobbies, their data and chat kept in memory; replies come a frame later.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static partial class SteamMatchmaking
    {
        private class Lobby
        {
            public CSteamID owner;
            public readonly List<CSteamID> members = new List<CSteamID>();
            public readonly Dictionary<string, string> data = new Dictionary<string, string>();
            public readonly List<KeyValuePair<CSteamID, byte[]>> chat = new List<KeyValuePair<CSteamID, byte[]>>();
            public int memberLimit;
            public bool joinable = true;
        }

        private static readonly Dictionary<CSteamID, Lobby> lobbies = new Dictionary<CSteamID, Lobby>();
        private static uint lastLobby;

        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            return SteamAPI.Call(() =>
            {
                var id = new CSteamID(new AccountID_t(++lastLobby), CSteamID.k_EChatInstanceFlagLobby, EUniverse.k_EUniversePublic, EAccountType.k_EAccountTypeChat);
                var lobby = new Lobby { owner = SteamUser.GetSteamID(), memberLimit = cMaxMembers };
                lobby.members.Add(lobby.owner);
                lobbies[id] = lobby;
                return new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = id.m_SteamID };
            });
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            return SteamAPI.Call(() =>
            {
                Lobby lobby;
                var response = EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
                CSteamID me = SteamUser.GetSteamID();
                if (!lobbies.TryGetValue(steamIDLobby, out lobby)) response = EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
                else if (!lobby.members.Contains(me))
                {
                    if (!lobby.joinable) response = EChatRoomEnterResponse.k_EChatRoomEnterResponseNotAllowed;
                    else if (lobby.memberLimit > 0 && lobby.members.Count >= lobby.memberLimit) response = EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
                    else lobby.members.Add(me);
                }
                return new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = (uint)response };
            });
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            Lobby lobby;
            if (!lobbies.TryGetValue(steamIDLobby, out lobby)) return;
            lobby.members.Remove(SteamUser.GetSteamID());
            if (lobby.members.Count == 0) lobbies.Remove(steamIDLobby);
            else if (lobby.owner == SteamUser.GetSteamID()) lobby.owner = lobby.members[0];
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            Lobby lobby;
            return lobbies.TryGetValue(steamIDLobby, out lobby) ? lobby.owner : CSteamID.Nil;
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            Lobby lobby;
            return lobbies.TryGetValue(steamIDLobby, out lobby) ? lobby.members.Count : 0;
        }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            Lobby lobby;
            if (!lobbies.TryGetValue(steamIDLobby, out lobby) || lobby.owner != SteamUser.GetSteamID()) return false;
            lobby.data[pchKey] = pchValue;
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_ulSteamIDMember = steamIDLobby.m_SteamID, m_bSuccess = 1 });
            return true;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            Lobby lobby;
            string value;
            if (lobbies.TryGetValue(steamIDLobby, out lobby) && lobby.data.TryGetValue(pchKey, out value)) return value;
            return string.Empty;
        }

        public static bool RequestLobbyData(CSteamID steamIDLobby)
        {
            if (steamIDLobby == CSteamID.Nil) return false;
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_ulSteamIDMember = steamIDLobby.m_SteamID, m_bSuccess = (byte)(lobbies.ContainsKey(steamIDLobby) ? 1 : 0) });
            return true;
        }

        public static bool SetLobbyJoinable(CSteamID steamIDLobby, bool bLobbyJoinable)
        {
            Lobby lobby;
            if (!lobbies.TryGetValue(steamIDLobby, out lobby) || lobby.owner != SteamUser.GetSteamID()) return false;
            lobby.joinable = bLobbyJoinable;
            return true;
        }

        public static bool SetLobbyMemberLimit(CSteamID steamIDLobby, int cMaxMembers)
        {
            Lobby lobby;
            if (!lobbies.TryGetValue(steamIDLobby, out lobby) || lobby.owner != SteamUser.GetSteamID()) return false;
            lobby.memberLimit = cMaxMembers;
            return true;
        }

        /// <summary>The message goes to every member, the sender too, as LobbyChatMsg_t.</summary>
        public static bool SendLobbyChatMsg(CSteamID steamIDLobby, byte[] pvMsgBody, int cubMsgBody)
        {
            Lobby lobby;
            CSteamID me = SteamUser.GetSteamID();
            if (!lobbies.TryGetValue(steamIDLobby, out lobby) || !lobby.members.Contains(me)) return false;
            byte[] body = new byte[cubMsgBody];
            Array.Copy(pvMsgBody, body, cubMsgBody);
            lobby.chat.Add(new KeyValuePair<CSteamID, byte[]>(me, body));
            SteamAPI.Post(new LobbyChatMsg_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_ulSteamIDUser = me.m_SteamID, m_eChatEntryType = (byte)EChatEntryType.k_EChatEntryTypeChatMsg, m_iChatID = (uint)(lobby.chat.Count - 1) });
            return true;
        }

        public static int GetLobbyChatEntry(CSteamID steamIDLobby, int iChatID, out CSteamID pSteamIDUser, byte[] pvData, int cubData, out EChatEntryType peChatEntryType)
        {
            Lobby lobby;
            pSteamIDUser = CSteamID.Nil;
            peChatEntryType = EChatEntryType.k_EChatEntryTypeInvalid;
            if (!lobbies.TryGetValue(steamIDLobby, out lobby) || iChatID < 0 || iChatID >= lobby.chat.Count) return 0;
            var entry = lobby.chat[iChatID];
            pSteamIDUser = entry.Key;
            peChatEntryType = EChatEntryType.k_EChatEntryTypeChatMsg;
            int n = Math.Min(Math.Min(entry.Value.Length, cubData), pvData.Length);
            Array.Copy(entry.Value, pvData, n);
            return n;
        }

        internal static void Clear() { lobbies.Clear(); }
    }
}
