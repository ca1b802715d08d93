/*
 * Sets up the offline screen after a disconnect and tries to get the player back into the previous
 * Photon room. Start spawns the UI prefab for the current language, clears networked objects when
 * it is the master client, resets the exit flag and starts two coroutines by name.
 * DelayStartOfflineUI either restores the room settings if still in a room or rejoins by the
 * stored name and waits, then moves input to the listener layer and uncovers the scene.
 * CheckConnectedTimer is a 15-second watchdog that returns to the main menu if no room is reached;
 * whichever finishes first stops the other.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;

namespace Solvenex
{
    public class OffLineCtrl : MonoBehaviour
    {
        public List<GameObject> offline_ui_list;

        void Start()
        {
            // Load Offline UI
            GameObject offline_ui = (GameObject)Instantiate(offline_ui_list[(int)GameSettingMgr.singleton.language]);
            UIMgr.Instance.sceneChange.Default();//Match Scene , but Photon won't call OnLevelWasLoaded in offline.

            // In Offline mode, destroy all Pun network object
            if (PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.DestroyAll();
            }

            // Reset game flow ctrl to default.
            PunGameLobbyCtrl.isOtherExitGame = false;

            // Both are started by string name because they are stopped by name, from each other
            // and from OnReCreateRoomError.
            StartCoroutine("DelayStartOfflineUI");
            StartCoroutine("CheckConnectedTimer");
        }

        IEnumerator CheckConnectedTimer()
        {
            yield return new WaitForSeconds(15f);
            if (!PhotonNetwork.inRoom)
            {
                StopCoroutine("DelayStartOfflineUI");
                UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.join_room_failed_str[GameSettingMgr.singleton.language], Color.red, 2f);
                yield return new WaitForSeconds(2f);
                
                UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
            }
        }

        IEnumerator DelayStartOfflineUI()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.reconnecting_str[GameSettingMgr.singleton.language], Color.yellow);
            yield return new WaitForEndOfFrame();

            UIMgr.Instance.recordUI.Hide();
            UIMgr.Instance.gameLobbyUI.ShowInOfflineUI();
            if (PhotonNetwork.inRoom)
            {
                // In offline ui , reset room properties.
                UIMgr.Instance.gameLobbyUI.Hide();
                PhotonNetwork.room.IsOpen = true;

                // AutoCleanUp removes a leaving player's networked objects from the room; it is
                // turned on only for PVE.
                if (GameSettingMgr.singleton.gameMode == GameMode.PVE)
                {
                    PhotonNetwork.room.AutoCleanUp = true;
                }
                else
                {
                    PhotonNetwork.room.AutoCleanUp = false;
                }

                PhotonNetwork.room.IsVisible =  !NetworkMgr.punGameLobbyCtrl.pun_room_is_private;

                UIMgr.Instance.gameRoomUI.Show();
            }
            else
            {
                // set offline ui's action
                UIMgr.Instance.gameLobbyUI.offlineUIJoinError = OnReJoinRoomError;
                UIMgr.Instance.gameLobbyUI.offlineUICreateError = OnReCreateRoomError;

                // ReJoin Room
                UIMgr.Instance.gameLobbyUI.JoinRoom(NetworkMgr.punGameLobbyCtrl.pun_room_name,NetworkMgr.punGameLobbyCtrl.pun_region);
                // This loop has no exit of its own; it ends only when a join succeeds or when
                // CheckConnectedTimer or OnReCreateRoomError stops the coroutine.
                while (!PhotonNetwork.inRoom)
                    yield return new WaitForEndOfFrame();

            }

            // after UI Refresh , input ctrl change .
            DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;

            StopCoroutine("CheckConnectedTimer");

            UIMgr.Instance.sceneChange.UnCover();
        }

        void OnReJoinRoomError(string tips)
        {
            // Falls back to joining or creating the room with the stored name, and shows the lobby
            // the current ping as s_p and the room mode as m.
            RoomOptions roomOptions = new RoomOptions { MaxPlayers = (byte)GameSettingMgr.singleton.MaxPlayerNum, IsVisible = !NetworkMgr.punGameLobbyCtrl.pun_room_is_private };
            var customRoomProperties = new ExitGames.Client.Photon.Hashtable();
            customRoomProperties.Add("s_p", PhotonNetwork.GetPing());
            customRoomProperties.Add("m", NetworkMgr.punGameLobbyCtrl.pun_room_mode);
            roomOptions.CustomRoomPropertiesForLobby = new string[] { "s_p", "m" };
            roomOptions.CustomRoomProperties = customRoomProperties;
            PhotonNetwork.JoinOrCreateRoom(NetworkMgr.punGameLobbyCtrl.pun_room_name, roomOptions, TypedLobby.Default);
        }

        void OnReCreateRoomError()
        {
            StopCoroutine("CheckConnectedTimer");
            StopCoroutine("DelayStartOfflineUI");
            StartCoroutine(OnReCreateRoomErrorTimer());
        }

        IEnumerator OnReCreateRoomErrorTimer()
        {
            UIMgr.Instance.sceneChange.SetTipsStrAndDisappear(UITextCtrl.Instance.join_room_failed_str[GameSettingMgr.singleton.language], Color.red, 2f);
            yield return new WaitForSeconds(2f);

            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
        }
    }
}
