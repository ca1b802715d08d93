/*
 * Drives the lobby screen for a player entering the online lobby directly. Once the lobby
 * controller is confirmed initialized, it drops any existing Photon connection and runs a server
 * ping. The player then picks a record before lobby input is enabled. While the ping runs, the
 * component subscribes to input as an Observer so the EXIT key can abort to the main menu; it
 * unsubscribes when the ping ends, on abort and on destroy. If the controller is not initialized,
 * an error tip is shown and the main menu loads after two seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class GameLobbyUICtrl : MonoBehaviour, Observer
    {
        public List<GameObject> ui_gameLobby_list;
        private DDSystem ddSystem;

        void Awake()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            GameObject.Instantiate(ui_gameLobby_list[(int)(GameSettingMgr.singleton.language)]);
            UIMgr.Instance.sceneChange.Default();

            // Started from an IEnumerator rather than by name, so StopAllCoroutines in
            // StopConnectServer is what cancels it.
            StartCoroutine(DelayStartGameLobby());
        }

        IEnumerator DelayStartGameLobby()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            if (NetworkMgr.gameLobbyCtrl.Initialized)
            {
                UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.connecting_server_str[GameSettingMgr.singleton.language], Color.white);

                yield return new WaitForEndOfFrame();

                StartCoroutine(ShowTips());
                UIMgr.Instance.gameLobbyUI.Show();
                // Lobby input stays off until the record selection below has finished.
                UIMgr.Instance.gameLobbyUI.IsCanInput = false;

                // Any live or pending connection is dropped, and the loop below waits until both
                // flags are false before the ping starts.
                if (PhotonNetwork.connected || PhotonNetwork.connecting)
                {
                    PhotonNetwork.Disconnect();
                }

                while (PhotonNetwork.connected || PhotonNetwork.connecting)
                {
                    yield return new WaitForEndOfFrame();
                }

                UIMgr.Instance.gameLobbyUI.CheckServerPing();

                while (UIMgr.Instance.gameLobbyUI.IsPinging)
                {
                    yield return new WaitForEndOfFrame();
                }
                
                // The ping is over, so EXIT no longer aborts; this ends the subscription made in
                // ShowTips.
                InputListeningSub.GetInstance().removeObserver(this);

                string data = GameDataPersistance.GetRecordData();
                UIMgr.Instance.recordUI.InitRecordOnNet(data);

                while (!UIMgr.Instance.recordUI.IsSelectedEnd)
                {
                    yield return new WaitForEndOfFrame();
                }

                UIMgr.Instance.gameLobbyUI.IsCanInput = true;
                UIMgr.Instance.sceneChange.UnCover();

                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
            }
            else
            {
                UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.connect_error_str[GameSettingMgr.singleton.language], Color.red);

                yield return new WaitForSeconds(2);
                UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
            }
        }

        #region Observer回调
        public void onNotify(ObEvent obEvent)
        {
            ObEventType type = obEvent.type;

            switch (type)
            {
                case ObEventType.ButtomWasPressed:
                    InputListeningData inputData = (InputListeningData)obEvent.obj;

                    // Only the EXIT key is handled; other keys and event types are ignored.
                    if (inputData.input_key == InputController.KeyType.EXIT)
                    {
                        StopConnectServer();
                    }
                    break;
            }
        }

        void OnDestroy()
        {
            ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            InputListeningSub.GetInstance().removeObserver(this);
        }
        #endregion

        void StopConnectServer()
        {
            // EXIT aborts only while the ping is in progress; pressing it afterwards does nothing.
            if (UIMgr.Instance.gameLobbyUI.IsPinging)
            {
                // Stops DelayStartGameLobby and ShowTips before the back timer starts, so the new
                // timer is not caught by this call.
                StopAllCoroutines();
                StartCoroutine(StopConnectServerTimer());
                InputListeningSub.GetInstance().removeObserver(this);
                // Input is set to IGNORE so no further presses arrive during the one second before
                // the main menu loads.
                ddSystem.inputCtrl.inputLayer = InputController.InputLayer.IGNORE;
            }
        }

        IEnumerator StopConnectServerTimer()
        {
            UIMgr.Instance.sceneChange.SetTipsStr(UITextCtrl.Instance.backing_mainMenu[GameSettingMgr.singleton.language], Color.yellow);
            // Also stops every coroutine running on the lobby UI behaviour, halting its work as
            // well.
            UIMgr.Instance.gameLobbyUI.StopAllCoroutines();

            yield return new WaitForSeconds(1);
            UIMgr.Instance.sceneChange.Cover(SceneChange.LoadScene.MainMenu);
        }

        [DoNotRename]
        IEnumerator ShowTips()
        {
            KeyTipsUI keyTipsUI = UIMgr.Instance.forwardCanvas.GetComponentInChildren<KeyTipsUI>();
            keyTipsUI.key = InputController.KeyType.EXIT;
            keyTipsUI.tips_str = UITextCtrl.Instance.back_str;

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // The first ShowInMenu argument follows whether InControl reports at least one input
            // device.
            if (InControl.InputManager.Devices.Count > 0)
            {
                keyTipsUI.ShowInMenu(true, true);
            }
            else
            {
                keyTipsUI.ShowInMenu(false, true);
            }
            keyTipsUI.transform.localPosition = new Vector3(900, -480, 0);

            // Subscribing only after the four-frame delay means EXIT presses made before then are
            // not seen.
            InputListeningSub.GetInstance().addObserver(this);
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
        }
    }
}
