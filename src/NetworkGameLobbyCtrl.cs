/*
 * Provides a base lobby controller that registers itself on NetworkMgr in Awake and persists
 * across scene loads. A JSON join secret fills in the Photon room name, region and version on the
 * PUN lobby controller, and DelayJoinGame waits for a suitable scene before covering the screen
 * with the invited game room. Most platform operations are virtual defaults that return empty,
 * false or fixed values until a subclass overrides them. The same file holds a dictionary
 * round-trip for game records, a word filter backed by the DFA helper, and a test controller that
 * derives its identity from the machine's host name.
 */
namespace Solvenex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using UnityEngine;
    using MiniJSON;
    using UnityEngine.SceneManagement;


    /// <summary>
    /// The static callbacks are shared by every instance, but only the instance last registered in
    /// Awake is reached through NetworkMgr.gameLobbyCtrl.
    /// </summary>
    public class NetworkGameLobbyCtrl : MonoBehaviour
    {

        #region Fields

        // lobby event callback
        public static Action OnCreatedLobby;
        public static Action OnEnterLobby;
        public static Action OnLeaveLobby;
        public static Action OnLobbyCreatedFailed;
        public static Action<EnterRoomFailed> OnLobbyEnterFailed;

        // chat event callback
        public static Action<byte[], string> OnChatMsgReceived;

        // invite event callback
        public static Action InvitedToPlayEventCallback;
        public static Action<EnterRoomFailed> InvitedToPlayJoinRoomFailedEventCallback;
        // player info

        protected string m_unique_id;
        /// <summary>
        /// Reset to false by EnterLobby and exposed through IsHost, so both paths write the same
        /// flag.
        /// </summary>
        protected bool m_isHost;

        // Lobby json key

        protected static string LobbyDataKey_PhotonRegion = "PhotonRegion";
        protected static string LobbyDataKey_PhotonRoomName = "PhotonRoomName";
        protected static string LobbyDataKey_PhotonVersion = "PhotonVersion";


        #endregion

        protected virtual void Awake()
        {
            // If a later instance runs Awake, it replaces this one. DontDestroyOnLoad keeps the
            // object, and so its running DelayJoinGame coroutine, alive while scenes change.
            NetworkMgr.gameLobbyCtrl = this;
            GameObject.DontDestroyOnLoad(this.gameObject);
        }
        protected virtual void Start()
        {

        }

        /// <summary>
        /// Reads through NetworkMgr.gameLobbyCtrl rather than this, so Awake must already have run.
        /// An empty player_seed_list throws on index 0.
        /// </summary>
        public void InitPlayerData()
        {
            PunGameLobbyCtrl.SetPlayerInfo_UniqueId(NetworkMgr.gameLobbyCtrl.UniqueId);
            PunGameLobbyCtrl.SetPlayerInfo_PlayerSeed(GameSettingMgr.singleton.player_seed_list[0]);

            PhotonNetwork.player.NickName = NetworkMgr.gameLobbyCtrl.NickName;
        }
        #region Enter Lobby

        protected void EnterLobbyFailed(EnterRoomFailed cause)
        {
            Debug.LogWarning("EnterLobbyFailed");
            // Only GameFull gets the room-full text; RoomNotExit and every other cause show the
            // same join-failed text, picked by the language enum cast to an index.
            if (cause == EnterRoomFailed.GameFull)
            {
                UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.room_member_full_str[(int)GameSettingMgr.singleton.language],Color.red,2.0f);
            }
            else if (cause == EnterRoomFailed.RoomNotExit)
            {
                UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.join_room_failed_str[(int)GameSettingMgr.singleton.language], Color.red, 2.0f);

            }
            else
            {
                UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.join_room_failed_str[(int)GameSettingMgr.singleton.language], Color.red, 2.0f);

            }
        }

        protected void EnterLobby()
        {
            Debug.LogWarning("EnterLobby");

            // The flag is cleared before the early return, so even a join request for the room
            // already held leaves this client marked as not host.
            m_isHost = false;

            // If the client is already in the requested Photon room, no scene change is started.
            if(PhotonNetwork.inRoom && PhotonNetwork.room.Name == NetworkMgr.punGameLobbyCtrl.pun_room_name)
            {
                return;
            }

            StartCoroutine(DelayJoinGame());

        }

        public void OnJoinDiscordCallBack(string secret)
        {
            Debug.LogWarning("OnJoinDiscordCallBack");
            // The secret must be a JSON object. A missing key throws, and a non-object gives a
            // null dict, so the next line fails.
            Dictionary<string, object> dict = Json.Deserialize(secret) as Dictionary<string, object>;
            NetworkMgr.punGameLobbyCtrl.pun_room_name = Convert.ToString(dict["pun_room_name"]);
            NetworkMgr.punGameLobbyCtrl.pun_region = Convert.ToString(dict["pun_region"]);
            NetworkMgr.punGameLobbyCtrl.pun_version = Convert.ToString(dict["pun_version"]);

            EnterLobby();
        }
        IEnumerator DelayJoinGame()
        {
            string sceneName = SceneManager.GetActiveScene().name;
            Debug.LogWarning(sceneName);
            // From Loading, the scene name is polled every 0.1 s with no limit until MainMenu
            // becomes active. No extra one-second delay follows, unlike the other branches.
            if (sceneName.Equals("Loading"))
            {
                while (!sceneName.Equals("MainMenu"))
                {
                    sceneName = SceneManager.GetActiveScene().name;
                   yield return new WaitForSeconds(0.1f);
                }
                // Each branch needs an object named "system" with a DDSystem in the current scene.
                // Setting the input layer to IGNORE stops player input during the transition.
                DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;

                JoinGameLobbyScene();

            }
            else if(sceneName.Equals("MainMenu"))
            {

                DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;

                // MainMenu, both lobby scenes and OffLineScene all wait one second before
                // covering, so they behave alike.
                yield return new WaitForSeconds(1.0f);

                JoinGameLobbyScene();

            }
            else if(sceneName.Equals("GameLobby")|| sceneName.Equals("GameLobbyInvited"))
            {
                DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;

                yield return new WaitForSeconds(1.0f);

                JoinGameLobbyScene();

            }
            else if (sceneName.Equals("OffLineScene"))
            {
                DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
                yield return new WaitForSeconds(1.0f);

                JoinGameLobbyScene();
            }
            else
            {
                // Any other scene, such as an active match, only shows the cannot-join tip; input
                // is left unchanged and no scene load starts.
                Debug.LogError("You can not join Lobby");
                UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.cannot_join_room_str[(int)GameSettingMgr.singleton.language], Color.yellow, 2.0f);
            }
        }

        void JoinGameLobbyScene()
        {
            // Starts the covering transition that loads the InvitedGameRoom scene.
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.InvitedGameRoom);
        }


        /// <summary>
        /// Clears all three values, then re-reads all three every 0.1 s until none is null or
        /// empty. With the base GetGameLobbyData returning an empty string, the loop only ends once
        /// a subclass override returns data for every key.
        /// </summary>
        protected IEnumerator DelayGetLobbyData()
        {
            NetworkMgr.punGameLobbyCtrl.pun_region = string.Empty;
            NetworkMgr.punGameLobbyCtrl.pun_room_name = string.Empty;
            NetworkMgr.punGameLobbyCtrl.pun_version = string.Empty;

            while (
                NetworkMgr.punGameLobbyCtrl.pun_region == null ||
                NetworkMgr.punGameLobbyCtrl.pun_room_name == null ||
                NetworkMgr.punGameLobbyCtrl.pun_region == string.Empty ||
                NetworkMgr.punGameLobbyCtrl.pun_room_name == string.Empty ||
                NetworkMgr.punGameLobbyCtrl.pun_version == null ||
                NetworkMgr.punGameLobbyCtrl.pun_version == string.Empty
                )
            {
                NetworkMgr.punGameLobbyCtrl.pun_region = GetGameLobbyData(LobbyDataKey_PhotonRegion);
                NetworkMgr.punGameLobbyCtrl.pun_room_name = GetGameLobbyData(LobbyDataKey_PhotonRoomName);
                NetworkMgr.punGameLobbyCtrl.pun_version = GetGameLobbyData(LobbyDataKey_PhotonVersion);


                yield return new WaitForSeconds(0.1f);

            }

        }


        #endregion
        #region Public Virtual Function

        // true : When data is initialized
        // false : Start Coroutine, When data is initialized, then call CreateLobby()
        public virtual bool Initialized { get { return false; } }
        public virtual bool IsInLobby { get { return false; } }
        public virtual string LobbyIdString { get { return string.Empty; } }

        public virtual bool IsCanPlayDLC { get { return false; } }
        public virtual void CreateLobby()
        {

        }
        public virtual void JoinLobby()
        {

        }
        /// <summary>
        /// The base class joins nothing and reports failure.
        /// </summary>
        public virtual bool JoinLobby(string lobbyId)
        {
            return false;
        }
        public virtual void LeaveLobby()
        {

        }

        public virtual string GetIPCountry()
        {
            return string.Empty;
        }

        // invite friend;
        public virtual void CallBackRegister()
        {

        }
        public virtual void CallBackUnRegister()
        {

        }
        public virtual GameLanguage GetPlatformLanguage()
        {
            GameLanguage tempLanguage = GameLanguage.English;

            return tempLanguage;
        }

        public virtual GameLanguage GetPlatformGameSettingLanguage()
        {
            GameLanguage tempLanguage = GameLanguage.English;
            return tempLanguage;
        }



        public virtual string NickName { get { return "Player"; } }
        public virtual bool IsLobbyOwner { get { return false; } }
        /// <summary>
        /// Null in the base class until a subclass assigns m_unique_id; the test controller does so
        /// in Start.
        /// </summary>
        public virtual string UniqueId { get { return this.m_unique_id; } }

        public virtual bool IsJoinNewLobby { get { return false; } }

        public virtual bool IsHost { get { return this.m_isHost; } set { this.m_isHost = value; } }



        public virtual Sprite GetAvatarByUniqueId(int id, int width, int height)
        {

            return null;
        }
        /// <summary>
        /// Reports a 184×184 size even though no data is returned, so callers must check the bool
        /// before using the outputs.
        /// </summary>
        public virtual bool GetAvatarDataByte(out byte[] byte_data, out int width, out int height)
        {
            byte_data = null;
            width = width = 184; height = 184;

            return false;
        }

        public virtual string GetNickNameByUniqueId(int id)
        {
            return "Player";
        }



        public virtual void InviteFriend()
        {

        }
        public virtual void StartGame()
        {
            // Closes the lobby to new joins through SetLobbyJoinable, which does nothing until
            // overridden.
            SetLobbyJoinable(false);
        }
        public virtual void SetLobbySize(int size)
        {

        }
        protected virtual void SetGameLobbyData(string key_str, string value)
        {

        }
        protected virtual string GetGameLobbyData(string key_str)
        {
            return string.Empty;
        }
        public virtual void SetLobbyJoinable(bool isJoinable)
        {

        }

        public virtual void SendAddFriendInvite(string unique_id)
        {

        }


        #region VOICE
        public virtual bool StartVoiceRecord()
        {
            return false;
        }
        public virtual void StopVoiceRecord()
        {

        }

        public virtual bool ReadVoiceRecord(out byte[] voice_data)
        {
            voice_data = null;
            return false;
        }
        public virtual bool SendVoiceData(byte[] voice_data)
        {
            return false;
        }

        public virtual bool DecompressVoiceData(byte[] compressed_data, out float[] unCompressed_voice_data)
        {
            unCompressed_voice_data = null;
            return false;
        }
        #endregion
        #endregion
        /// <summary>
        /// The null check makes raising an event with no subscribers a no-op; with several
        /// subscribers they run in order. These overloads sit beside MonoBehaviour.Invoke(string,
        /// float) and are told apart by signature.
        /// </summary>
        protected static void Invoke(Action callback)
        {
            if (callback != null) callback();
        }

        protected static void Invoke<T>(Action<T> callback, T value)
        {
            if (callback != null) callback(value);
        }

        protected static void Invoke<T1, T2>(Action<T1, T2> callback, T1 value_1, T2 value_2)
        {
            if (callback != null) callback(value_1, value_2);
        }

        public virtual string GetUniqueId(System.Object id)
        {
            // A null id throws here rather than returning a string.
            return id.ToString();
        }

        public virtual bool IsLegalUniqueId(string id)
        {
            // The base class treats every id as not legal.
            return false;
        }


    }

    /// <summary>
    /// Holds one player's record and converts it to and from a Dictionary&lt;string, object&gt;,
    /// the shape MiniJSON serializes and deserializes, using the same five keys both ways.
    /// </summary>
    public class GameRecordData
    {
        public string user_unique_id;
        public int record_index;
        public int record_level;

        public int gameRound;
        public int photonPlayerId;

        public GameRecordData()
        {

        }
        public object GetGameRecordDataObject()
        {
            Dictionary<string, object> tempData = new Dictionary<string, object>();
            tempData["user_unique_id"] = user_unique_id;
            tempData["record_index"] = record_index;
            tempData["record_level"] = record_level;
            tempData["gameRound"] = gameRound;
            tempData["photonPlayerId"] = photonPlayerId;

            return tempData;
        }

        public void SetGameRecordData(object data_obj)
        {
            Dictionary<string, object> dict = data_obj as Dictionary<string, object>;

            this.user_unique_id = Convert.ToString(dict["user_unique_id"]);
            // Convert.ToInt32 accepts the long or double values JSON parsing yields; a double such
            // as 2.5 is rounded to 2 (banker's rounding). A missing key throws
            // KeyNotFoundException.
            this.record_index = Convert.ToInt32(dict["record_index"]);
            this.record_level = Convert.ToInt32(dict["record_level"]);
            this.gameRound = Convert.ToInt32(dict["gameRound"]);
            this.photonPlayerId = Convert.ToInt32(dict["photonPlayerId"]);
        }
    }

    /// <summary>
    /// Registers itself on NetworkMgr in Awake and loads the lexicon resource in Start, so
    /// filtering is meant to follow Start.
    /// </summary>
    public class SensitiveWordFilterCtrl : MonoBehaviour
    {
        protected virtual void Awake()
        {
            NetworkMgr.sensitiveWordFilter = this;
        }
        protected virtual void Start()
        {
            Hunter.Tool.DFA.DFAHelper.Instance.InitHelper("DFA/sensitive_lexicon");
        }

        /// <summary>
        /// All three filter variants ignore uniqueId and run the same DFA filter; overrides can
        /// give chat and names different handling.
        /// </summary>
        public virtual string FilterSensitiveWords(string originContent,string uniqueId)
        {
            return Hunter.Tool.DFA.DFAHelper.Instance.Filter(originContent);
        }

        public virtual string FilterSensitiveWord_Chat(string originContent,string uniqueId)
        {
            return Hunter.Tool.DFA.DFAHelper.Instance.Filter(originContent);

        }
        public virtual string FilterSensitiveWord_Name(string originContent, string uniqueId)
        {
            return Hunter.Tool.DFA.DFAHelper.Instance.Filter(originContent);
        }


    }




    /// <summary>
    /// Identity comes from the host name, so two instances on one machine share the same unique id
    /// and nickname. Initialized is always true and the country is fixed.
    /// </summary>
    public class TestNetworkGameLobbyCtrl : NetworkGameLobbyCtrl
    {
        protected override void Start()
        {
            base.Start();
            // Set in Start, not Awake, so UniqueId is still null between the two calls.
            m_unique_id = "Test_" + System.Net.Dns.GetHostName();
            Debug.LogWarning(NickName);
        }

        public override string NickName
        {
            get
            {
                return "Player_" + System.Net.Dns.GetHostName();
            }
        }


        public override bool Initialized
        {

            get
            {
                return true;
            }
        }


        public override string GetIPCountry()
        {
            return "CN";
        }

    }
}
