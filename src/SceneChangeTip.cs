/*
 * Runs a yes/no vote, shown to each player, on whether the party moves on to the next stage. On
 * start it caches the dialog's text objects, fills them with localized strings and opens the
 * dialog, which pauses game time, takes over input as an observer and starts a realtime countdown.
 * A key press, a mouse click or the end of the countdown leads to Confirm, which closes the dialog
 * locally and sends this player's choice by RPC to the master client. There each RPCConfirm call
 * adds one vote, and once the votes reach the room's player count DecideSceneChange moves on only
 * if every vote was yes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Solvenex
{
    public class SceneChangeTip : MonoBehaviour, Observer
    {
        public int count_down_time = 30;

        private TextMeshProUGUI tips_text;
        private TextMeshProUGUI yes_text;
        private TextMeshProUGUI no_text;

        [System.NonSerialized]
        public string tips_str;
        [System.NonSerialized]
        public string yes_str;
        [System.NonSerialized]
        public string no_str;
        [System.NonSerialized]
        public string time_str;


        private GameObject yes_text_obj;
        private GameObject no_text_obj;

        /// <summary>
        /// Selected button: 0 highlights no and 1 highlights yes, and Confirm sends true only for
        /// 1.
        /// </summary>
        private int current_index = 0;

        private const string obj_path = "UI_Root/Menu_Canvas/TipBox_SceneChange";
        private DDSystem ddsystem;

        /// <summary>
        /// Name of the child under stage/way/ that DecideSceneChange looks up; if it is null or
        /// empty, even a unanimous yes changes nothing.
        /// </summary>
        [System.NonSerialized] public string stageWayName;
        private const string stageWay_path = "stage/way/";

        /// <summary>
        /// Set by the first Confirm after each Show, so a later key press, click or the end of the
        /// countdown sends no second vote.
        /// </summary>
        private bool isConfirm = false;

        private List<bool> bool_list;
        private int ready_num = 0;

        private bool isCanInput = false;

        /// <summary>
        /// Input layer saved in Init before Show switches to the listener layer, so that Hide can
        /// give it back.
        /// </summary>
        private InputController.InputLayer input_layer;

        private Coroutine count_down_IEnum;

        // Use this for initialization
        void Start()
        {
            ddsystem = GameObject.Find("system").GetComponent<DDSystem>();
            Init();
        }

        void Init()//初始化
        {
            tips_text = transform.Find("tips_str").GetComponent<TextMeshProUGUI>();
            no_text = transform.Find("no_text/Text").GetComponent<TextMeshProUGUI>();
            yes_text = transform.Find("yes_text/Text").GetComponent<TextMeshProUGUI>();
            yes_text_obj = transform.Find("yes_text").gameObject;
            no_text_obj = transform.Find("no_text").gameObject;
            no_str = UITextCtrl.Instance.no_str[GameSettingMgr.singleton.language];
            yes_str = UITextCtrl.Instance.yes_str[GameSettingMgr.singleton.language];
            tips_str = UITextCtrl.Instance.scene_change_tip_str[GameSettingMgr.singleton.language];

            input_layer = ddsystem.inputCtrl.inputLayer;

            // 设置文本
            tips_text.text = tips_str;
            yes_text.text = yes_str;
            no_text.text = no_str;

            no_text_obj.SetActive(true);
            yes_text_obj.SetActive(true);

            Show();
        }

        void HandleInput(InputController.KeyType input)
        {
            switch (input)
            {
                case InputController.KeyType.Left:
                case InputController.KeyType.Right:
                    ddsystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    if (current_index == 0) current_index = 1;
                    else current_index = 0;
                    ShowSelected();
                    break;
                case InputController.KeyType.PickUp:
                    ddsystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    Confirm();
                    break;
                case InputController.KeyType.EXIT:
                    // 取消
                    current_index = 0;
                    Confirm();
                    break;
                default:
                    return;
            }
        }

        void ShowSelected()
        {
            if (current_index == 0)
            {
                yes_text_obj.GetComponentInChildren<Image>().enabled = false;
                no_text_obj.GetComponentInChildren<Image>().enabled = true;
            }
            else
            {
                yes_text_obj.GetComponentInChildren<Image>().enabled = true;
                no_text_obj.GetComponentInChildren<Image>().enabled = false;
            }
        }

        /// <summary>
        /// Runs at most once per Show. It hides the dialog first, which restores time and input,
        /// and then sends the vote: with current_index 1 the RPC carries true, with 0 it carries
        /// false.
        /// </summary>
        void Confirm()
        {
            if (isConfirm)
                return;
            isConfirm = true;
            Hide();

            // 发送同意再RPC通知服务器
            UICallMethodEventMessage info = new UICallMethodEventMessage();
            // The message names RPCConfirm as the method and obj_path as the receiver, and it is
            // sent only to the master client, so only that client collects the votes.
            info.method_name = "RPCConfirm";
            info.receiver_name = obj_path;
            info.bool_para = current_index == 0 ? false : true;
            UIMessageRpcReceiver.Instance.photonView.RPC("RpcUICallMethodEvent",
                PhotonTargets.MasterClient, info);
        }

        /// <summary>
        /// Called once per vote. Example with three players: after two calls ready_num is 2 and
        /// nothing happens, and the third call reaches 3 and hands the list to DecideSceneChange.
        /// </summary>
        public void RPCConfirm(UICallMethodEventMessage evet)
        {
            ready_num += 1;

            bool temp = evet.bool_para;
            bool_list.Add(temp);

            // This runs once the count reaches the room's player count. If a player leaves
            // after voting, the count can pass the new total, so any count at or above it decides.
            if (ready_num >= PhotonNetwork.room.PlayerCount)
            {
                DecideSceneChange();
            }
        }

        /// <summary>
        /// Returns at once on any client other than the master. A single false vote decides against
        /// the change; for example, votes true, false, true give false and the stage stays.
        /// </summary>
        void DecideSceneChange()//拍板决定剧情场景切换
        {
            if (!PhotonNetwork.isMasterClient) return;
            bool decide = true;
            foreach (bool b in bool_list)
            {
                if (!b)
                {
                    decide = false;
                    break;
                }
            }
            //场景切换判定
            if (decide && !string.IsNullOrEmpty(stageWayName))
            {
                GameObject way_obj = GameObject.Find(stageWay_path + stageWayName);
                if (way_obj != null)
                {
                    StageWay way = way_obj.GetComponent<StageWay>();
                    way.RpcToNextStage();
                }               
            }
        }

        /// <summary>
        /// Time.timeScale 0 pauses the game while the dialog is open. Each call resets the
        /// selection to no, clears the vote counters and the confirmed flag, then puts input on the
        /// listener layer and registers for key events.
        /// </summary>
        void Show()
        {
            Time.timeScale = 0;
            transform.localPosition = Vector3.zero;
            isConfirm = false;
            isCanInput = true;
            gameObject.SetActive(true);

            current_index = 0;
            ready_num = 0;

            if (bool_list == null)
                bool_list = new List<bool>();
            else bool_list.Clear();
            
            ShowSelected();

            ddsystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
            InputListeningSub.GetInstance().addObserver(this);

            // The handle is not cleared when the coroutine ends, so a later Show starts no new
            // countdown; ReShow stops and clears the handle first so that a fresh countdown
            // starts.
            if (count_down_IEnum == null)
                count_down_IEnum = StartCoroutine(StartCountDown());
           
        }

        /// <summary>
        /// The dialog is moved far off screen rather than deactivated, so the object stays active;
        /// setting isCanInput to false makes later mouse events do nothing.
        /// </summary>
        void Hide()
        {
            isCanInput = false;
            Time.timeScale = 1;
            ClearSelfFromSub();

            ddsystem.inputCtrl.inputLayer = input_layer;

            // 移除至远处
            transform.localPosition = new Vector3(10000, -10000, 0);
        }

        void ReShow()
        {
            if (count_down_IEnum != null)
            {
                StopCoroutine(count_down_IEnum);
                count_down_IEnum = null;
            }
            Show();
        }

        #region Listener
        public void onNotify(ObEvent obEvent)
        {
            ObEventType eventType = obEvent.type;

            switch (eventType)
            {
                case ObEventType.ButtomWasPressed:
                    InputListeningData info = (InputListeningData)obEvent.obj;
                    InputController.KeyType key = info.input_key;
                    HandleInput(key);
                    break;

                default:
                    break;
            }
        }

        public void ClearSelfFromSub()
        {
            InputListeningSub.GetInstance().removeObserver(this);
        }
        #endregion

        #region UI Control
        public void MouseOver(int index)
        {
            if (!isCanInput) return;

            ddsystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
            current_index = index;
            ShowSelected();
        }
        public void MouseClick()
        {
            if (!isCanInput) return;

            ddsystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
            Confirm();
        }
        #endregion

        #region 倒计时
        /// <summary>
        /// Counts in realtime seconds because Show has set timeScale to 0. With count_down_time 30
        /// the text shows 30 down to 1, and then the dialog picks yes and confirms; if the player
        /// has already confirmed, Confirm returns at once.
        /// </summary>
        IEnumerator StartCountDown()
        {
            int c_time = count_down_time;
            while(c_time>0)
            {
                tips_text.text = tips_str + " ( " + c_time.ToString() + " s ) ";
                yield return new WaitForSecondsRealtime(1);
                c_time--;
            }
            current_index = 1;
            Confirm();
        }

        #endregion

    }
}
