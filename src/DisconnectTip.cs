/*
 * Shows a modal choice after a player drops from a networked game: the remaining players either
 * continue with fewer heroes or return to the room. Start caches the DDSystem and runs Init, which
 * reads the localized strings and calls Show. Show pauses the game, switches the input layer to
 * Listener, subscribes to InputListeningSub and starts a 30-second countdown. Only the master
 * client can move the selection or confirm, and Confirm broadcasts an RPC naming RPCConfirm so
 * that every client applies the result there. Hide undoes Show's pause, subscription and input
 * layer, then destroys the box.
 */
using System.Collections;
using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class DisconnectTip : MonoBehaviour, Observer
    {

        /// <summary>
        /// Receives events from InputListeningSub, which Show subscribes this box to. Only
        /// ButtomWasPressed is handled, and its payload must be an InputListeningData or the cast
        /// throws.
        /// </summary>
        public void onNotify(ObEvent obEvent)
        {

            switch (obEvent.type)
            {
                case ObEventType.ButtomWasPressed:
                    InputListeningData curr_key = (InputListeningData)obEvent.obj;



                    InputController.KeyType input = curr_key.input_key;

                    HandleInput(input);

                    break;
            }
        }
        public void ClearSelfFromSub()
        {
            InputListeningSub listeninerSub = InputListeningSub.GetInstance();

            listeninerSub.removeObserver(this);
        }
        /// <summary>
        /// Init caches these from the box's children. The child paths tips_str, no_text/Text and
        /// yes_text/Text must exist, or GetComponent is called on a null Find result and throws.
        /// </summary>
        TextMeshProUGUI tips_text;
        TextMeshProUGUI yes_text;
        TextMeshProUGUI no_text;

        /// <summary>
        /// These are filled at runtime from UITextCtrl for the current language, so they are kept
        /// out of serialization. tips_str is stored so the countdown can append the remaining
        /// seconds to it.
        /// </summary>
        [System.NonSerialized]
        public string tips_str;
        [System.NonSerialized]
        public string yes_str;
        [System.NonSerialized]
        public string no_str;
        [System.NonSerialized]
        public string time_str;


        GameObject yes_text_obj;
        GameObject no_text_obj;

        /// <summary>
        /// Left and Right toggle this index, while EXIT and the timeout force it to 0. Confirm
        /// sends index 0 as bool_para true.
        /// </summary>
        int current_index = 0;//0 is no ; 1 is yes ;


        /// <summary>
        /// A GameObject named system that carries a DDSystem must exist before Init runs, because
        /// Init and Show read its input controller.
        /// </summary>
        void Start()
        {
            ddsystem = GameObject.Find("system").GetComponent<DDSystem>();
            Init();
        }

        void Init()
        {
            tips_text = transform.Find("tips_str").GetComponent<TextMeshProUGUI>();
            no_text = transform.Find("no_text/Text").GetComponent<TextMeshProUGUI>();
            yes_text = transform.Find("yes_text/Text").GetComponent<TextMeshProUGUI>();
            yes_text_obj = transform.Find("yes_text").gameObject;
            no_text_obj = transform.Find("no_text").gameObject;

            // Index 0 (no) is labelled with continues_str and index 1 (yes) with return_str. The
            // current input layer is saved here so that Hide can restore it after Show overrides
            // it.
            no_str = UITextCtrl.Instance.continues_str[GameSettingMgr.singleton.language];
            yes_str = UITextCtrl.Instance.return_str[GameSettingMgr.singleton.language];
            input_layer = ddsystem.inputCtrl.inputLayer;

            Show();
        }

        /// <summary>
        /// In the host layout both buttons are shown, because only the master client may choose.
        /// </summary>
        void HostInit()
        {
            tips_str = UITextCtrl.Instance.disconnected_host_str[GameSettingMgr.singleton.language];
            tips_text.text = tips_str;
            yes_text.text = yes_str;
            no_text.text = no_str;
            no_text_obj.SetActive(true);
            yes_text_obj.SetActive(true);
        }

        /// <summary>
        /// In the client layout both buttons are hidden, so a client sees only the disconnect text
        /// and the countdown until the master's RPC arrives.
        /// </summary>
        void ClientInit()
        {
            tips_str = UITextCtrl.Instance.disconnected_client_str[GameSettingMgr.singleton.language];
            tips_text.text = tips_str;
            yes_text.text = yes_str;
            no_text.text = no_str;
            no_text_obj.SetActive(false);
            yes_text_obj.SetActive(false);
        }

        /// <summary>
        /// isConfirm stops the master from sending more than one confirm RPC from this box, and
        /// RPCConfirm also sets it on clients. isCanInput gates mouse input between Show and Hide.
        /// </summary>
        bool isConfirm = false;//防止RPC
        bool isCanInput = false;

        /// <summary>
        /// Handles keyboard or pad input and ignores it on every non-master client. With only two
        /// options, Left and Right both flip the index. PickUp confirms the highlighted option, and
        /// EXIT confirms index 0, the continue option.
        /// </summary>
        void HandleInput(InputController.KeyType input)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            switch (input)
            {
                case InputController.KeyType.Left:
                case InputController.KeyType.Right:
                    //音效
                    ddsystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    //移动选区
                    if (current_index == 0)
                    {
                        current_index = 1;
                    }
                    else
                    {
                        current_index = 0;
                    }
                    ShowSelected();


                    break;
                case InputController.KeyType.PickUp:

                    ddsystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);

                    Confirm();
                    break;
                case InputController.KeyType.EXIT:
                    current_index = 0;
                    Confirm();

                    break;
            }
        }

        /// <summary>
        /// Highlights the selected option by enabling the Image under that button's object and
        /// disabling the other one's.
        /// </summary>
        void ShowSelected()
        {
            if (current_index == 0)
            {
                yes_text_obj.GetComponentInChildren<Image>(true).enabled = false;
                no_text_obj.GetComponentInChildren<Image>(true).enabled = true;
            }
            else
            {
                yes_text_obj.GetComponentInChildren<Image>().enabled = true;
                no_text_obj.GetComponentInChildren<Image>().enabled = false;
            }
        }

        /// <summary>
        /// Sends the master's choice to all clients, itself included, through UIMessageRpcReceiver;
        /// method_name names RPCConfirm. The room's player count at send time travels with the
        /// message so that receivers can check it still matches. For example, with current_index 0
        /// and three players left, int_para is 3 and bool_para is true.
        /// </summary>
        void Confirm()
        {
            if (!PhotonNetwork.isMasterClient) return;

            if (isConfirm) return;
            isConfirm = true;

            UICallMethodEventMessage msg = new UICallMethodEventMessage();
            msg.method_name = "RPCConfirm";
            msg.receiver_name = obj_path;
            msg.int_para = PhotonNetwork.room.PlayerCount;
            msg.bool_para = (current_index == 0) ? true : false;

            UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent", PhotonTargets.All, msg);
        }

        /// <summary>
        /// Sent as receiver_name in the confirm message. It names where this box sits in the UI
        /// hierarchy.
        /// </summary>
        const string obj_path = "UI_Root/Menu_Canvas/TipBox_Disconnect";

        DDSystem ddsystem;

        /// <summary>
        /// Runs on every client when the confirm RPC arrives. A message whose player count differs
        /// from the local room count is ignored, so a choice made for one roster is not applied to
        /// another. True continues the game with the remaining players, false calls
        /// PunGameLobbyCtrl.DisconnectedReturnRoom, and both branches end in Hide.
        /// </summary>
        public void RPCConfirm(UICallMethodEventMessage evet)
        {
            int count1 = evet.int_para;
            bool b = evet.bool_para;
            if (count1 == PhotonNetwork.room.PlayerCount)
            {
                isConfirm = true;
                if (b)
                {
                    // player_num is reset to the current room size before the single-player check
                    // below reads it.
                    GameSettingMgr.singleton.player_num = PhotonNetwork.room.PlayerCount;
                    //删除角色
                    List<Hero> deleteHero_list = new List<Hero>();
                    // A hero stays only if some player in the room has a GameRecordData in
                    // TagObject with a matching user_unique_id; notIn becomes true when such a
                    // player is found. Heroes are collected here and destroyed in a second loop,
                    // so this index loop runs over the roster as it was before any removal.
                    for (int i = 0; i < ddsystem.heros.Count; i++)
                    {
                        Hero hero = ddsystem.heros[i];
                        bool notIn = false;
                        foreach (var player in PhotonNetwork.playerList)
                        {
                            Debug.LogWarning("delete hero " + hero.UserUniqueID + " , player " + ((GameRecordData)player.TagObject).user_unique_id);
                            if (hero.UserUniqueID == ((GameRecordData)player.TagObject).user_unique_id)
                            {
                                notIn = true;
                                break;
                            }
                        }

                        if (!notIn)
                        {
                            deleteHero_list.Add(hero);
                        }
                    }

                    Debug.LogWarning("Delete Count" + deleteHero_list.Count);
                    // Each removed hero's bag is deleted by its NetId before the hero object is
                    // destroyed, while the hero can still be read.
                    foreach (var hero in deleteHero_list)
                    {
                        //删除背包
                        if (hero != null)
                        {
                            ddsystem.bagMgr.DeleteBag(hero.NetId);
                            DestroyImmediate(hero.gameObject);
                        }
                    }

                    if (UIMgr.Instance.gameUI != null)
                    {
                        UIMgr.Instance.gameUI.RemoveCharacterStatus();
                    }




                    // With one player left the game switches to single-player. Voice recording
                    // stops, the local hero's voice UI is removed and its PlayerIndex becomes 0.
                    if (GameSettingMgr.singleton.player_num == 1)
                    {
                        GameSettingMgr.singleton.gameType = GameType.SingelPlayer;

                        VoiceChatMgr.Instance.StopVoiceRecord();
                        Hero local_hero = ddsystem.GetLocalPlayer();
                        if (local_hero != null)
                        {
                            if (UIMgr.Instance.gameUI)
                            {
                                UIMgr.Instance.gameUI.GetCharacterStatus(local_hero.name).DeleteVoiceUI();
                            }
                            local_hero.PlayerIndex = 0;
                        }
                    }


                    ddsystem.gameDataMgr.DeletePlayerDataNotInRoom();


                    // This flag on stageCtrl is set only after the roster has been trimmed and the
                    // absent players' data deleted.
                    ddsystem.stageCtrl.isEveryClientsLoadSceneOver = true;

                    Debug.LogError("RPCConfirm  player_num " + GameSettingMgr.singleton.player_num);

                    Hide();
                }
                else
                {
                    PunGameLobbyCtrl.DisconnectedReturnRoom();
                    Hide();
                }

            }
        }

        InputController.InputLayer input_layer;
        /// <summary>
        /// Picks the host or client layout, then pauses game time with timeScale 0 and resets the
        /// selection to index 0 before enabling input. The input layer becomes Listener and this
        /// box subscribes to InputListeningSub, so key presses reach onNotify; Hide reverses both.
        /// </summary>
        void Show()
        {

            if (PhotonNetwork.isMasterClient)
            {
                HostInit();
            }
            else
            {
                ClientInit();
            }

            Time.timeScale = 0;

            transform.localPosition = Vector3.zero;
            isConfirm = false;
            isCanInput = true;

            this.gameObject.SetActive(true);
            current_index = 0;
            ShowSelected();


            ddsystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;

            InputListeningSub sub = InputListeningSub.GetInstance();
            sub.addObserver(this);


            {
                // The countdown waits in real time, so it keeps running while timeScale is 0.
                StartCoroutine(StartCountDown());
            }
        }

        /// <summary>
        /// Restores timeScale to 1, unsubscribes and puts back the input layer saved in Init before
        /// destroying the box. Skipping any of these steps would leave the game paused or the input
        /// layer stuck on Listener.
        /// </summary>
        void Hide()
        {
            isCanInput = false;
            Time.timeScale = 1;
            ClearSelfFromSub();

            ddsystem.inputCtrl.inputLayer = input_layer;

            Destroy(gameObject);
        }
        const int time_second = 30;
        /// <summary>
        /// Counts down from time_second and rewrites the tip once a second, for example "tips ( 30
        /// s ) " down to "tips ( 1 s ) ". After the last second the master confirms index 0, so an
        /// unanswered box continues the game. Clients run the same count but do nothing at the end.
        /// </summary>
        IEnumerator StartCountDown()
        {

            int time = time_second;

            while (time > 0)
            {
                tips_text.text = tips_str + " ( " + (time).ToString() + " s ) ";
                yield return new WaitForSecondsRealtime(1);
                time--;
            }

            if (PhotonNetwork.isMasterClient)
            {
                current_index = 0;
                Confirm();
            }
        }

        /// <summary>
        /// Restarts the box: the running countdown is stopped before Show starts a fresh one.
        /// </summary>
        void UpdataInfo()
        {
            StopAllCoroutines();
            Show();

        }

        /// <summary>
        /// Handles pointer hover on an option and takes index as given, 0 for no and 1 for yes. It
        /// is ignored before Show, after Hide and on non-master clients.
        /// </summary>
        public void MouseOver(int index)
        {
            if (!isCanInput) return;

            if (!PhotonNetwork.isMasterClient) return;


            ddsystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);

            current_index = index;
            ShowSelected();
        }

        /// <summary>
        /// A pointer click confirms whichever option is highlighted, under the same gates as
        /// MouseOver.
        /// </summary>
        public void MouseClick()
        {
            if (!isCanInput) return;

            if (!PhotonNetwork.isMasterClient) return;

            ddsystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);

            Confirm();
        }
    }
}
