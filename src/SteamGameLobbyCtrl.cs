/*
 * Implements the lobby, voice chat, identity, avatar and language services of NetworkGameLobbyCtrl
 * on top of Steamworks. Start caches the local Steam id and calls CallBackRegister, which creates
 * the static Steam call results and callbacks. CreateLobby and JoinLobby start asynchronous Steam
 * calls whose results arrive in OnCreateLobbyCallResult and OnEnterLobbyCallResult; these store
 * the lobby id and raise the inherited success or failure events. The LobbyID setter keeps the
 * previous id, and isBeInvitedToPlay decides whether join results go to the invite events or the
 * normal ones. Most members fall back to base behaviour or a failure result when Steam is not
 * initialized.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using System;
using System.Runtime.InteropServices;

namespace Solvenex
{
    public class SteamGameLobbyCtrl : NetworkGameLobbyCtrl
    {
        /// <summary>
        /// Local user's Steam id, filled in Start and lazily by AppOwner.
        /// </summary>
        protected CSteamID m_appOwner;
        /// <summary>
        /// Set when a join comes from an invite or an overlay join request, so that results go to
        /// the InvitedToPlay events. It is cleared after each enter result and in the full-lobby
        /// branch of JoinLobby.
        /// </summary>
        bool isBeInvitedToPlay = false;

        /// <summary>
        /// Static, so all instances share one set, and each CallBackRegister call replaces it.
        /// </summary>
        protected static CallResult<LobbyCreated_t> m_createdLobbyCallResult;
        protected static CallResult<LobbyEnter_t> m_enterLobbyCallResult;
        protected static Callback<LobbyChatUpdate_t> m_userLeaveOrInLobbyCallBack;
        protected static Callback<LobbyChatMsg_t> m_chatMsgCallBack;
        protected static Callback<GameLobbyJoinRequested_t> m_joinRequestedLobbyCallBack;
        protected static Callback<LobbyInvite_t> m_lobbyInviteCallBack;
        protected static Callback<LobbyDataUpdate_t> m_lobbyDateUpdataCallBack;
        protected static Callback<UserStatsReceived_t> m_UserStatsReceived;
        protected static Callback<GameOverlayActivated_t> m_GameOverlayActivated;

        /// <summary>
        /// Nil means no lobby; the LobbyID setter moves the old value into m_lastLobbyID.
        /// </summary>
        protected CSteamID m_lobbyID = CSteamID.Nil;
        protected CSteamID m_lastLobbyID = CSteamID.Nil;

        /// <summary>
        /// Static events raised from the Steam callbacks below so that other code can observe them.
        /// </summary>
        public static System.Action<LobbyChatUpdate_t> LobbyChatUpdate = null;
        public static System.Action<CSteamID> JoinRequestedLobby = null;
        public static System.Action<LobbyInvite_t> LobbyInvite = null;

        public static System.Action<LobbyDataUpdate_t> LobbyDataUpdate = null;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            // Invite-driven joins finish through these: a successful enter runs EnterLobby, and a
            // failed one runs EnterLobbyFailed with the reason.
            NetworkGameLobbyCtrl.InvitedToPlayEventCallback = ()=> { EnterLobby(); };
            NetworkGameLobbyCtrl.InvitedToPlayJoinRoomFailedEventCallback = (fail) => { EnterLobbyFailed(fail); };

            if (SteamManager.Initialized)
            {
                m_appOwner = SteamUser.GetSteamID();
            }
            DiscordController.Instance.onJoin += OnJoinDiscordCallBack;
            // Registers the Steam handlers; CreateLobby and JoinLobby depend on the call results
            // created here.
            CallBackRegister();
        }

        private void OnApplicationQuit()
        {
        }

        static Dictionary<string, int> att;
        public void StartSpectate()
        {
        }
        public void UpdateSteamLobbyData()
        {
                // Asks Steam to refresh the current lobby's metadata; the answer arrives as
                // LobbyDataUpdate_t in OnLobbyDataUpdate.
                SteamMatchmaking.RequestLobbyData(LobbyID);
        }

        /// <summary>
        /// Leaves the current lobby before assigning the new id, because LeaveLobby resets LobbyID
        /// to Nil. The join then runs through the invite path. Unlike the overlay callback, it does
        /// not skip the lobby already joined.
        /// </summary>
        public void OnJoinRequestedLobby(CSteamID lobbyId)
        {
            Debug.LogWarning(lobbyId.IsValid() + " " + lobbyId.IsLobby());
            if (lobbyId.IsValid() && lobbyId.IsLobby())
            {
                LeaveLobby();

                isBeInvitedToPlay = true;
                LobbyID = lobbyId;
                JoinLobby();
            }
        }

        public override bool StartVoiceRecord()
        {
            if (Initialized == false)
            {
                return false;
            }
            SteamUser.StartVoiceRecording();
            return true;
        }

        public override void StopVoiceRecord()
        {
            if (Initialized == false)
            {
                return;
            }

            SteamUser.StopVoiceRecording();
        }

        public override bool ReadVoiceRecord(out byte[] voice_data)
        {
            voice_data = null;
            bool is_succeed = false;

            uint outBuffer;

            // Reads only when Steam reports compressed voice waiting; outBuffer holds the
            // available byte count.
            EVoiceResult result = SteamUser.GetAvailableVoice(out outBuffer);
            if (result == EVoiceResult.k_EVoiceResultOK && outBuffer > 0)
            {
                // Reads up to 10 KB of compressed voice, then appends one byte holding the mic
                // volume as a percentage (for example, mic_volume 0.8 becomes 80). The packet is
                // therefore one byte longer than the voice data.
                byte[] pDestBuffer = new byte[10 *1024];
                uint nBytesWrittenInDest;

                result = SteamUser.GetVoice(true, pDestBuffer, 10 * 1024, out nBytesWrittenInDest);
                if (result == EVoiceResult.k_EVoiceResultOK && nBytesWrittenInDest > 0)
                {
                    byte[] temp = new byte[nBytesWrittenInDest + 1];
                    System.Array.Copy(pDestBuffer, temp, nBytesWrittenInDest);
                    temp[nBytesWrittenInDest] = (byte)Mathf.CeilToInt(GameSettingMgr.singleton.mic_volume * 100);
                    voice_data = temp;
                    is_succeed = true;
                }
            }

            return is_succeed;
        }

        public override bool SendVoiceData(byte[] voice_data)
        {
            // Voice packets travel as lobby chat messages, so every member, including the sender,
            // receives them through ChatMsgCallBack.
            bool is_succeed = SteamMatchmaking.SendLobbyChatMsg(m_lobbyID, voice_data, voice_data.Length);
            return is_succeed;
        }

        /// <summary>
        /// Decompresses to 16-bit PCM at 11025 Hz into a 22050-byte buffer, which holds 11025
        /// samples, that is, one second.
        /// </summary>
        public override bool DecompressVoiceData(byte[] compressed_data, out float[] unCompressed_voice_data)
        {
            bool is_succeed = false;
            unCompressed_voice_data = null;
            byte[] DestBuffer = new byte[22050];
            uint size_written;

            uint audioFrequency = SteamUser.GetVoiceOptimalSampleRate();
            EVoiceResult result = SteamUser.DecompressVoice(compressed_data, (uint)compressed_data.Length, DestBuffer, (uint)DestBuffer.Length, out size_written, 11025);
            if (result == EVoiceResult.k_EVoiceResultOK && size_written > 0)
            {
                float[] temp = new float[11025 * 1];
                // Each little-endian byte pair becomes a float in [-1, 1): bytes 0x00,0x40 give
                // 16384 / 32768 = 0.5. The loop fills all 11025 floats from the buffer.
                for (int i = 0; i < temp.Length; ++i)
                {
                    temp[i] = (short)(DestBuffer[i * 2] | DestBuffer[i * 2 + 1] << 8) / 32768.0F;
                }

                unCompressed_voice_data = temp;
                is_succeed = true;
            }
            // is_succeed is true only when data was filled in.
            return is_succeed;
        }

        /// <summary>
        /// The setter always moves the current id into m_lastLobbyID, even when the value is
        /// unchanged, so assigning the same id twice makes both fields equal.
        /// </summary>
        public CSteamID LobbyID
        {
            set
            {
                m_lastLobbyID = m_lobbyID;
                m_lobbyID = value;
            }
            get
            {
                return m_lobbyID;
            }
        }
        public CSteamID LastLobbyID
        {
            get
            {
                return m_lastLobbyID;
            }
        }

        /// <summary>
        /// Asks Steam for the owner of the current lobby; IsLobbyOwner compares it with AppOwner.
        /// </summary>
        public CSteamID LobbyOwner
        {
            get
            {
                return SteamMatchmaking.GetLobbyOwner(LobbyID);
            }
        }

        /// <summary>
        /// Fetches the local Steam id once and caches it. Without Steam, each call resets the cache
        /// to a default-constructed id.
        /// </summary>
        public CSteamID AppOwner
        {
            get
            {
                if (SteamManager.Initialized)
                {
                    if (m_appOwner == CSteamID.Nil)
                    {
                        m_appOwner = SteamUser.GetSteamID();
                    }
                }
                else
                {
                    m_appOwner = new CSteamID();
                }
                return m_appOwner;
            }
        }

        /// <summary>
        /// Create result: on success LobbyID is assigned before the Photon region, room name and
        /// version are written, since SetGameLobbyData only writes while m_lobbyID is valid. Voice
        /// recording then starts and OnCreatedLobby is raised.
        /// </summary>
        private void OnCreateLobbyCallResult(LobbyCreated_t pCallBack, bool isIODFailure)
        {
            Debug.LogWarning("OnCreateLobbyCallResult " + pCallBack.m_eResult);
            CSteamID lobbyID = new CSteamID(pCallBack.m_ulSteamIDLobby);
            Debug.LogWarning("OnCreateLobbyCallResult" + lobbyID);

            if (pCallBack.m_eResult == EResult.k_EResultOK && lobbyID.IsValid())
            {
                LobbyID = lobbyID;
                SetGameLobbyData(LobbyDataKey_PhotonRegion, NetworkMgr.punGameLobbyCtrl.pun_region);
                SetGameLobbyData(LobbyDataKey_PhotonRoomName, NetworkMgr.punGameLobbyCtrl.pun_room_name);
                SetGameLobbyData(LobbyDataKey_PhotonVersion, GameSettingMgr.singleton.pun_version);

                VoiceChatMgr.Instance.StartVoiceRecord();

                Invoke(OnCreatedLobby);
            }
            else
            {
                Invoke(OnLobbyCreatedFailed);
            }
        }
        /// <summary>
        /// Enter result: on success it stores the id, starts DelayGetLobbyData and voice recording,
        /// and raises InvitedToPlayEventCallback or OnEnterLobby depending on isBeInvitedToPlay.
        /// </summary>
        private void OnEnterLobbyCallResult(LobbyEnter_t pCallBack, bool isIODFailure)
        {
            Debug.LogWarning("OnEnterLobbyCallResult" + pCallBack.m_EChatRoomEnterResponse);
            CSteamID lobbyID = new CSteamID(pCallBack.m_ulSteamIDLobby);


            if (pCallBack.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess && lobbyID.IsValid())
            {
                LobbyID = lobbyID;
                StartCoroutine(DelayGetLobbyData());
                VoiceChatMgr.Instance.StartVoiceRecord();
                if (isBeInvitedToPlay)
                {
                    Invoke(InvitedToPlayEventCallback);
                }
                else
                {
                    Invoke(OnEnterLobby);
                }
            }
            else
            {
                // Failure: refreshes lobby data, then maps Full to RoomFulled, DoesntExist to
                // RoomNotExit and any other response to RoomJoinFailed, sent to the invite or the
                // normal failure event.
                UpdateSteamLobbyData();
                if (isBeInvitedToPlay)
                {
                    if (pCallBack.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseFull)
                    {
                        Invoke(InvitedToPlayJoinRoomFailedEventCallback, EnterRoomFailed.RoomFulled);
                    }
                    else if (pCallBack.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist)
                    {
                        Invoke(InvitedToPlayJoinRoomFailedEventCallback, EnterRoomFailed.RoomNotExit);
                    }
                    else
                    {
                        Invoke(InvitedToPlayJoinRoomFailedEventCallback, EnterRoomFailed.RoomJoinFailed);
                    }
                }
                else
                {
                    if (pCallBack.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseFull)
                    {
                        Invoke(OnLobbyEnterFailed, EnterRoomFailed.RoomFulled);
                    }
                    else if (pCallBack.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist)
                    {
                        Invoke(OnLobbyEnterFailed, EnterRoomFailed.RoomNotExit);
                    }
                    else
                    {
                        Invoke(OnLobbyEnterFailed, EnterRoomFailed.RoomJoinFailed);
                    }
                }              
            }

            // Cleared on both outcomes so that the next ordinary join is not treated as an invite.
            isBeInvitedToPlay = false;
        }

        private void OnLobbyDataUpdate(LobbyDataUpdate_t param)
        {
            Debug.LogWarning("OnLobbyDataUpdate");
            // Only successful updates of the lobby's own metadata are forwarded; updates whose
            // member id differs from the lobby id describe a single member's data.
            if (param.m_bSuccess == 1 && param.m_ulSteamIDMember == param.m_ulSteamIDLobby)
            {
                Invoke(LobbyDataUpdate,param);
            }
        }

        private void OnPlayerInOrOutLobbyCallBack(LobbyChatUpdate_t pCallBack)
        {
            Debug.LogWarning("OnPlayerInOrOutLobbyCallBack");
            Invoke(LobbyChatUpdate, pCallBack);
        }

        /// <summary>
        /// Copies each lobby chat entry (up to 40 KB) into an array of its exact length. It then
        /// raises OnChatMsgReceived with the sender's id in the Steam_&lt;account&gt; form that
        /// GetUniqueId builds.
        /// </summary>
        private void ChatMsgCallBack(LobbyChatMsg_t pCallBack)
        {
            CSteamID userID;
            byte[] data = new byte[40 * 1024];
            EChatEntryType chatType;

            int lenth = SteamMatchmaking.GetLobbyChatEntry(new CSteamID(pCallBack.m_ulSteamIDLobby), (int)pCallBack.m_iChatID, out userID, data, data.Length, out chatType);
            byte[] temp = new byte[lenth];

            System.Array.Copy(data, temp, lenth);
            Invoke<byte[], string>(OnChatMsgReceived, temp, GetUniqueId(userID.GetAccountID().m_AccountID));
        }

        /// <summary>
        /// Steam overlay join request: ignored when it names the lobby already joined. Otherwise
        /// the old lobby is left first, because LeaveLobby sets LobbyID to Nil, and the join runs
        /// as an invite.
        /// </summary>
        private void OnJoinRequestedLobbyCallBack(GameLobbyJoinRequested_t pCallBack)
        {
            Debug.LogWarning("OnJoinLobbyCallBack" + LobbyID);
            if (pCallBack.m_steamIDLobby.IsValid() && (LobbyID) != pCallBack.m_steamIDLobby)
            {

                Debug.LogWarning("OnJoinLobbyCallBack succeed");
                LeaveLobby();

                LobbyID = pCallBack.m_steamIDLobby;
                isBeInvitedToPlay = true;
                JoinLobby();
            }
        }
        private void OnLobbyInviteCallBack(LobbyInvite_t pCallback)
        {
            Invoke(LobbyInvite, pCallback);
        }

        private void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
        }

        /// <summary>
        /// Pauses the game when the Steam overlay opens and resumes it when the overlay closes, but
        /// only while input is on the Game layer. A missing UI root or pause menu is skipped.
        /// </summary>
        private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
        {
            DDSystem m_ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            if (m_ddSystem.inputCtrl.inputLayer != InputCtrl.InputLayer.Game)
            {
                return;
            }
            if (pCallback.m_bActive == 1)
            {
                GameObject go = GameObject.Find("UI_Root");
                if (null != go)
                {
                    UIMgr uiMgr = go.GetComponent<UIMgr>();
                    if (null != uiMgr && null != uiMgr.pauseMenu)
                    {
                        uiMgr.pauseMenu.PauseGame();
                    }
                }
            }
            else
            {
                GameObject go = GameObject.Find("UI_Root");
                if (null != go)
                {
                    UIMgr uiMgr = go.GetComponent<UIMgr>();
                    if (null != uiMgr && null != uiMgr.pauseMenu)
                    {
                        uiMgr.pauseMenu.ResumeGame();
                    }
                }
            }
        }
        public override bool Initialized
        {
            get
            {
                return SteamManager.Initialized;
            }

        }

        public override string LobbyIdString
        {
            get
            {
                return LobbyID.ToString();
            }
        }

        public override bool IsCanPlayDLC
        {
            get
            {
                if (Initialized)
                {
                    // True only when Steam is initialized and reports the DLC with this fixed app
                    // id as installed.
                    return SteamApps.BIsDlcInstalled(new AppId_t(1415420));
                }
                else
                {
                    return false;
                }
            }
        }

        public override bool IsInLobby
        {
            get
            {
                // Requires an initialized Steam and a non-Nil id of lobby type.
                if (Initialized && m_lobbyID != CSteamID.Nil && m_lobbyID.IsLobby() == true)
                {
                    return true;
                }
                return false;
            }

        }

        /// <summary>
        /// Creates the Steam call results and callbacks that route to the handlers above. Without
        /// Steam none are created and only a warning is logged.
        /// </summary>
        public override void CallBackRegister()
        {
            base.CallBackRegister();
            if (SteamManager.Initialized)
            {
                m_createdLobbyCallResult = CallResult<LobbyCreated_t>.Create(OnCreateLobbyCallResult);
                m_enterLobbyCallResult = CallResult<LobbyEnter_t>.Create(OnEnterLobbyCallResult);
                m_userLeaveOrInLobbyCallBack = Callback<LobbyChatUpdate_t>.Create(OnPlayerInOrOutLobbyCallBack);
                m_chatMsgCallBack = Callback<LobbyChatMsg_t>.Create(ChatMsgCallBack);
                m_joinRequestedLobbyCallBack = Callback<GameLobbyJoinRequested_t>.Create(OnJoinRequestedLobbyCallBack);
                m_lobbyInviteCallBack = Callback<LobbyInvite_t>.Create(OnLobbyInviteCallBack);
                m_lobbyDateUpdataCallBack = Callback<LobbyDataUpdate_t>.Create(OnLobbyDataUpdate);
                m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
                m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
            }
            else
            {
                Debug.LogWarning("Steam Manager is not init");
            }
        }

        /// <summary>
        /// Unregisters the chat-update, chat-message and lobby-data callbacks; the other handles
        /// are left as they are.
        /// </summary>
        public override void CallBackUnRegister()
        {
            base.CallBackUnRegister();

            m_userLeaveOrInLobbyCallBack.Unregister();

            m_chatMsgCallBack.Unregister();

            m_lobbyDateUpdataCallBack.Unregister();
        }

        public override bool IsLobbyOwner
        {
            get
            {
                if (LobbyOwner == AppOwner)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True while the current id is set and differs from the previous one. Trace: after
        /// LeaveLobby, last is A and id is Nil. Assigning B gives last Nil and id B (true). The
        /// enter result assigning B again gives last B (false).
        /// </summary>
        public override bool IsJoinNewLobby
        {
            get
            {
                if (m_lobbyID != CSteamID.Nil && m_lobbyID != m_lastLobbyID)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Keeps a cached id unless it is empty or at most 5 characters long. Any Steam_ id is
        /// longer, so a short Photon or fallback id such as "1" is replaced by
        /// Steam_&lt;account&gt; once Steam is initialized. Without Steam it is the Photon player
        /// id when connected, otherwise "1".
        /// </summary>
        public override string UniqueId
        {
            get
            {
                if (SteamManager.Initialized)
                {
                    if (m_unique_id == null || m_unique_id == string.Empty || m_unique_id.Length <= 5)
                    {
                        m_unique_id = "Steam_" + AppOwner.GetAccountID().m_AccountID;
                    }
                }
                else if (PhotonNetwork.connected)
                {
                    m_unique_id = PhotonNetwork.player.ID.ToString();
                }
                else
                {
                    m_unique_id = "1";
                }
                return m_unique_id;
            }
        }
        /// <summary>
        /// Prefixes any id with Steam_, so account 12345 becomes Steam_12345; IsLegalUniqueId
        /// checks only that prefix.
        /// </summary>
        public override string GetUniqueId(object id)
        {
            return "Steam_" + id.ToString();
        }

        public override bool IsLegalUniqueId(string id)
        {
            return id.StartsWith("Steam_");
        }

        public override string NickName
        {
            get
            {
                if (!SteamManager.Initialized)
                {
                    return base.NickName;
                }
                else
                {
                    return SteamFriends.GetFriendPersonaName(AppOwner);
                }
            }
        }


        /// <summary>
        /// Without Steam this defers to the base class; otherwise it reads the persona name for the
        /// account number.
        /// </summary>
        public override string GetNickNameByUniqueId(int id)
        {
            if (!SteamManager.Initialized)
            {
                return base.GetNickNameByUniqueId(id);
            }
            string name = "";
            // The int is the account number; a full individual Steam ID in the public universe,
            // desktop instance 1, is built from it.
            CSteamID steamid = new CSteamID(new AccountID_t((uint)id), 1, EUniverse.k_EUniversePublic, EAccountType.k_EAccountTypeIndividual);
            name = SteamFriends.GetFriendPersonaName(steamid);
            return name;
        }

        public override Sprite GetAvatarByUniqueId(int id, int width, int height)
        {
            //default to an 184x184 image, in RGBA format(The csteamid is assume there is steamid not photon id.)
            CSteamID steamid = new CSteamID(new AccountID_t((uint)id), 1, EUniverse.k_EUniversePublic, EAccountType.k_EAccountTypeIndividual);
            Sprite avatar = null;
            // Returns null when Steam is down or the avatar image is not available yet, that is,
            // when GetImageSize fails or reports a zero size. Otherwise it builds an RGBA32
            // texture of width·height·4 bytes (184×184 gives 135424 bytes) and a sprite pivoted at
            // its centre.
            if (SteamManager.Initialized)
            {
                uint width_bk, height_bk;
                int iImage = SteamFriends.GetLargeFriendAvatar(steamid);

                bool suc = SteamUtils.GetImageSize(iImage, out width_bk, out height_bk);

                if (suc && width_bk > 0 && height_bk > 0)
                {
                    byte[] Image = new byte[width_bk * height_bk * 4];

                    suc = SteamUtils.GetImageRGBA(iImage, Image, (int)(width_bk * height_bk * 4));

                    if (suc)
                    {
                        Texture2D tempTexture = new Texture2D((int)width_bk, (int)height_bk, TextureFormat.RGBA32, false, true);
                        tempTexture.LoadRawTextureData(Image);
                        tempTexture.Apply();
                        avatar = Sprite.Create(tempTexture, new Rect(0, 0, width_bk, height_bk), new Vector2(0.5f, 0.5f));
                    }
                }
            }

            return avatar;
        }

        /// <summary>
        /// Reads the local user's large avatar as raw RGBA bytes. On any failure it returns false
        /// with null data and a 184×184 size.
        /// </summary>
        public override bool GetAvatarDataByte(out byte[] byte_data, out int width, out int height)
        {
            if (SteamManager.Initialized)
            {
                uint width_bk, height_bk;
                int iImage = SteamFriends.GetLargeFriendAvatar(AppOwner);

                bool suc = SteamUtils.GetImageSize(iImage, out width_bk, out height_bk);

                if (suc && width_bk > 0 && height_bk > 0)
                {
                    byte[] Image = new byte[width_bk * height_bk * 4];

                    suc = SteamUtils.GetImageRGBA(iImage, Image, (int)(width_bk * height_bk * 4));

                    if (suc)
                    {
                        byte_data = Image;
                        width = (int)width_bk;
                        height = (int)height_bk;

                        return true;
                    }
                }
            }
            byte_data = null;
            width = 184;
            height = 184;

            return false;
        }

        /// <summary>
        /// Uses the UI language of the Steam client, while GetPlatformGameSettingLanguage uses the
        /// language chosen for this game. Both map through GetLanguageByString and give English
        /// without Steam.
        /// </summary>
        public override GameLanguage GetPlatformLanguage()
        {
            GameLanguage language = GameLanguage.English;

            if (Initialized)
            {
                string language_str = SteamUtils.GetSteamUILanguage();

                return GetLanguageByString(language_str);
            }
            return language;
        }

        public override GameLanguage GetPlatformGameSettingLanguage()
        {
            GameLanguage language = GameLanguage.English;
            if (Initialized)
            {
                string language_str = SteamApps.GetCurrentGameLanguage();

                return GetLanguageByString(language_str);
            }
            return language;
        }

        /// <summary>
        /// Maps Steam language codes: both Chinese codes give SimplifiedChinese, and unknown codes
        /// give English.
        /// </summary>
        public GameLanguage GetLanguageByString(string language_str)
        {
            GameLanguage language = GameLanguage.English;

            switch (language_str)
            {
                case "schinese":
                    language = GameLanguage.SimplifiedChinese;
                    break;
                case "english":
                    language = GameLanguage.English;
                    break;
                case "tchinese":
                    language = GameLanguage.SimplifiedChinese;
                    break;
                case "spanish":
                    language = GameLanguage.Spanish;
                    break;
                case "russian":
                    language = GameLanguage.Russian;
                    break;
                case "japanese":
                    language = GameLanguage.Japanese;
                    break;
                case "german":
                    language = GameLanguage.German;
                    break;
                default:
                    language = GameLanguage.English;
                    break;
            }
            return language;
        }

        /// <summary>
        /// Runs the base leave, then leaves the Steam lobby and refreshes its data before clearing
        /// LobbyID, which records the old id as LastLobbyID. Voice recording stops even when no
        /// lobby was joined.
        /// </summary>
        public override void LeaveLobby()
        {
            base.LeaveLobby();
            Debug.LogWarning("Steam leave lobby lobby id:" + LobbyID);
            if (SteamManager.Initialized && LobbyID != CSteamID.Nil)
            {
                Debug.LogWarning("LeaveLobby");
                SteamMatchmaking.LeaveLobby(LobbyID);
                UpdateSteamLobbyData();
                LobbyID = CSteamID.Nil;
            }
            VoiceChatMgr.Instance.StopVoiceRecord();
        }

        /// <summary>
        /// Requests a public lobby sized to MaxPlayerNum. The result comes through
        /// m_createdLobbyCallResult, so CallBackRegister must have run first.
        /// </summary>
        public override void CreateLobby()
        {
            base.CreateLobby();
            if (SteamManager.Initialized)
            {
                SteamAPICall_t m_callID = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, (int)GameSettingMgr.singleton.MaxPlayerNum);
                m_createdLobbyCallResult.Set(m_callID);
            }
            else
            {
                Invoke(OnLobbyCreatedFailed);
            }
        }
        public override void JoinLobby()
        {
            base.JoinLobby();
            if (SteamManager.Initialized)
            {
                UpdateSteamLobbyData();
                // When the member count Steam reports has already reached MaxPlayerNum, the join
                // is refused here with RoomFulled and no Steam join call is made.
                int num = SteamMatchmaking.GetNumLobbyMembers(m_lobbyID);
                Debug.LogWarning("Steam join lobby " + num);
                if (SteamManager.Initialized && num < GameSettingMgr.singleton.MaxPlayerNum)
                {
                    SteamAPICall_t m_callID = SteamMatchmaking.JoinLobby(m_lobbyID);
                    m_enterLobbyCallResult.Set(m_callID);
                }
                else
                {
                    UpdateSteamLobbyData();
                    if (isBeInvitedToPlay)
                    {
                        isBeInvitedToPlay = false;
                        Invoke(InvitedToPlayJoinRoomFailedEventCallback, EnterRoomFailed.RoomFulled);
                    }
                    else
                    {
                        Invoke(OnLobbyEnterFailed, EnterRoomFailed.RoomFulled);
                    }
                }
            }
            else
            {
                UpdateSteamLobbyData();
                Invoke(OnLobbyEnterFailed, EnterRoomFailed.RoomJoinFailed);
            }
        }

        /// <summary>
        /// Parses a decimal 64-bit lobby id. An empty string returns false, and ulong.Parse throws
        /// on text that is not a number.
        /// </summary>
        public override bool JoinLobby(string lobbyId)
        {
            if (lobbyId == string.Empty)
            {
                return false;
            }
            ulong id = ulong.Parse(lobbyId);
            CSteamID lobby = new CSteamID(id);
            Debug.LogWarning(lobby + " " + lobby.IsLobby());
            LobbyID = lobby;
            JoinLobby();
            return true;
        }

        /// <summary>
        /// Returns Steam's two-letter country code for the user's IP, otherwise the base value.
        /// </summary>
        public override string GetIPCountry()
        {
            if(SteamManager.Initialized)
            {
                return SteamUtils.GetIPCountry();
            }
            else
            {
                return base.GetIPCountry();
            }
        }

        /// <summary>
        /// Opens the friends dialog of the Steam overlay.
        /// </summary>
        public override void InviteFriend()
        {
            base.InviteFriend();
            if (SteamManager.Initialized)
            {
                SteamFriends.ActivateGameOverlay("Friends");
            }
        }

        /// <summary>
        /// These setters and SetGameLobbyData do nothing unless m_lobbyID is valid; in that case
        /// GetGameLobbyData falls back to the base class.
        /// </summary>
        public override void SetLobbySize(int size)
        {
            if(m_lobbyID.IsValid())
            {
                SteamMatchmaking.SetLobbyMemberLimit(m_lobbyID, size);
            }
        }

        public override void SetLobbyJoinable(bool isJoinable)
        {
            if (m_lobbyID.IsValid())
            {
                SteamMatchmaking.SetLobbyJoinable(m_lobbyID, isJoinable);
            }
        }
        protected override void SetGameLobbyData(string key_str, string value_str)
        {
            if(m_lobbyID.IsValid())
            {
                SteamMatchmaking.SetLobbyData(m_lobbyID, key_str, value_str);
            }
        }

        protected override string GetGameLobbyData(string key_str)
        {
            if(m_lobbyID.IsValid())
            {
                return SteamMatchmaking.GetLobbyData(m_lobbyID, key_str);
            }
            return base.GetGameLobbyData(key_str);
        }

        /// <summary>
        /// Expects the Steam_&lt;account&gt; form. The part after the underscore is parsed as the
        /// account number, and the overlay's add-friend page for that user is opened; nothing
        /// happens if it does not parse.
        /// </summary>
        public override void SendAddFriendInvite(string unique_id)
        {
            base.SendAddFriendInvite(unique_id);
            if(Initialized)
            {
                var strs = unique_id.Split('_');
                uint id = 0;
                bool suc = uint.TryParse(strs[1], out id);
                if(suc)
                {
                    CSteamID currentUser = new CSteamID(new AccountID_t(id), 0, EUniverse.k_EUniversePublic, EAccountType.k_EAccountTypeIndividual);
                    SteamFriends.ActivateGameOverlayToUser("friendadd", currentUser);
                }
               
            }
        }
    }
}
