/*
 * Runs the invited player's path into an online room. It shows the localized lobby UI and mutes
 * incoming voice chat. It then waits for the invite's room name, region and version before
 * joining. DelayStartGameLobby does the join, and CheckConnectedTimer gives up after sixty seconds
 * without a room; both are started by name so each can stop the other. Each failure path shows a
 * red tip and returns to the main menu two seconds later, and each exit path shown restores the
 * saved voice chat setting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Solvenex
{
    public class GameLobbyInvitedUICtrl : MonoBehaviour
    {
        public List<GameObject> ui_gameLobby_list;
        /// <summary>
        /// Voice chat receiving setting saved in Awake, so it can be put back once joining succeeds
        /// or fails.
        /// </summary>
        private bool old_isReceiveVoiceChat;

        void Awake()
        {
            // The prefab list is indexed by the language enum's integer value, so its order must
            // follow that enum; a language with no entry throws here.
            GameObject.Instantiate(ui_gameLobby_list[(int)(GameSettingMgr.singleton.language)]);

            UIMgr.Instance.sceneChange.Default();

            old_isReceiveVoiceChat = GameSettingMgr.singleton.isReceiveVoiceChat;
            GameSettingMgr.singleton.isReceiveVoiceChat = false;

            // Starting these by string name lets the later StopCoroutine calls with the same names
            // cancel them; a coroutine started from an IEnumerator is not stopped by name.
            StartCoroutine("DelayStartGameLobby");
            StartCoroutine("CheckConnectedTimer");
        }

        IEnumerator CheckConnectedTimer()
        {
            yield return new WaitForSeconds(60);

            // Acts only if no room was reached; after a successful join this coroutine ends
            // without doing anything.
            if (!PhotonNetwork.inRoom)
            {
                StopCoroutine("DelayStartGameLobby");

                GameSettingMgr.singleton.isReceiveVoiceChat = old_isReceiveVoiceChat;
                UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.join_room_failed_str[GameSettingMgr.singleton.language], Color.red, 2);

                yield return new WaitForSeconds(2);
                UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
            }
        }

        IEnumerator DelayStartGameLobby()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.connecting_server_str[GameSettingMgr.singleton.language], Color.yellow);

            yield return new WaitForEndOfFrame();

            Debug.LogWarning(NetworkMgr.punGameLobbyCtrl.pun_room_name + " " + NetworkMgr.punGameLobbyCtrl.pun_region + " " + NetworkMgr.punGameLobbyCtrl.pun_version);
            // Polls every 0.1 seconds until all three invite values are non-empty; this loop has
            // no limit of its own, so CheckConnectedTimer ends a wait that never completes.
            while (NetworkMgr.punGameLobbyCtrl.pun_room_name == null ||
                NetworkMgr.punGameLobbyCtrl.pun_room_name == string.Empty ||
                NetworkMgr.punGameLobbyCtrl.pun_region == null ||
                NetworkMgr.punGameLobbyCtrl.pun_region == string.Empty ||
                NetworkMgr.punGameLobbyCtrl.pun_version == null ||
                NetworkMgr.punGameLobbyCtrl.pun_version == string.Empty)
            {
                yield return new WaitForSeconds(0.1f);
            }

            Debug.LogWarning(GameSettingMgr.singleton.pun_version + " " + NetworkMgr.punGameLobbyCtrl.pun_version);
            // Already sitting in the invited room is treated as an error and sends the player
            // back.
            if (PhotonNetwork.inRoom &&
                PhotonNetwork.room.Name == NetworkMgr.punGameLobbyCtrl.pun_room_name)
            {
                JoinRoomError();
                yield break;
            }

            // An invite version equal to the local pun_version proceeds; any other value goes to
            // VersionNotMatch.
            if (NetworkMgr.punGameLobbyCtrl.pun_version == GameSettingMgr.singleton.pun_version)
            {
                string data = GameDataPersistance.GetRecordData();
                UIMgr.Instance.recordUI.InitRecordOnNet(data);

                // The join waits until the player has finished choosing a record in the record UI.
                while (!UIMgr.Instance.recordUI.IsSelectedEnd)
                {
                    yield return new WaitForEndOfFrame();
                }

                UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.joining_room_str[GameSettingMgr.singleton.language], Color.yellow);

                UIMgr.Instance.gameLobbyUI.ShowInOfflineUI();
                // The lobby UI reports join and connection errors through these fields, which lead
                // into JoinRoomErrorTimer.
                UIMgr.Instance.gameLobbyUI.offlineUIJoinError = JoinRoomError;
                UIMgr.Instance.gameLobbyUI.offlineUIConnectedError = JoinRoomError;
                UIMgr.Instance.gameLobbyUI.JoinRoom(NetworkMgr.punGameLobbyCtrl.pun_room_name, NetworkMgr.punGameLobbyCtrl.pun_region);

                // Frame-by-frame wait for the join to finish; if it never does,
                // CheckConnectedTimer ends the attempt.
                while (!PhotonNetwork.inRoom)
                {
                    yield return new WaitForEndOfFrame();
                }

                DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;

                GameSettingMgr.singleton.isReceiveVoiceChat = old_isReceiveVoiceChat;
                UIMgr.Instance.sceneChange.UnCover();
            }
            else
            {
                VersionNotMatch();
            }
        }

        void JoinRoomError()
        {
            StartCoroutine(JoinRoomErrorTimer(UITextCtrl.Instance.join_room_failed_str[GameSettingMgr.singleton.language]));
        }

        /// <summary>
        /// Overload for callers that supply their own tip text.
        /// </summary>
        void JoinRoomError(string tips)
        {
            StartCoroutine(JoinRoomErrorTimer(tips));
        }

        IEnumerator JoinRoomErrorTimer(string tips)
        {
            StopCoroutine("DelayStartGameLobby");
            // Stopping CheckConnectedTimer keeps it from showing a second failure tip and starting
            // a second scene change.
            StopCoroutine("CheckConnectedTimer");

            UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(tips, Color.red, 2);

            GameSettingMgr.singleton.isReceiveVoiceChat = old_isReceiveVoiceChat;

            yield return new WaitForSeconds(2);
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
        }

        void VersionNotMatch()
        {
            StartCoroutine(VersionNotMatchTimer());
        }

        IEnumerator VersionNotMatchTimer()
        {
            StopCoroutine("DelayStartGameLobby");
            StopCoroutine("CheckConnectedTimer");

            UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.version_no_match_str[GameSettingMgr.singleton.language], Color.red, 2);

            GameSettingMgr.singleton.isReceiveVoiceChat = old_isReceiveVoiceChat;

            yield return new WaitForSeconds(2);
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
        }
    }
}
