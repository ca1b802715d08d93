/*
 * Modal prompt in which the player accepts or declines the daily challenge offered by an NPC. Show
 * fills up to three task rows from DailyTaskMgr and sets the button labels and starting selection
 * from whether the player has already agreed. It also adds a GraphicRaycaster to the parent when
 * none is there, subscribes to InputListeningSub and switches the input layer to Listener. Key
 * presses arrive through onNotify and HandleInput, and mouse hover and click through MenuOver and
 * MenuClick. Confirming restores the previous input layer, unsubscribes, blocks further input and
 * sends ClickDialog with the chosen index to talker, which must be set before a choice is
 * confirmed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class NpcChallengeIntroUI : MonoBehaviour, Observer
    {
        private DDSystem ddSystem;
        private TextMeshProUGUI name_text;

        private Transform intro_1;
        private Image intro_1_icon;
        private TextMeshProUGUI intro_1_text;

        private Transform intro_2;
        private Image intro_2_icon;
        private TextMeshProUGUI intro_2_text;

        private Transform intro_3;
        private Image intro_3_icon;
        private TextMeshProUGUI intro_3_text;

        private int m_index;
        public List<GameObject> menu_list;
        [HideInInspector]
        public GameObject talker;

        /// <summary>
        /// Holds the input layer that was active before Show, so ComfirmItem can put it back.
        /// </summary>
        private InputController.InputLayer old_inputLayer;
        /// <summary>
        /// True only when Show added the parent's GraphicRaycaster, so ComfirmItem removes that one
        /// and leaves any raycaster that was already there.
        /// </summary>
        private bool bAddGraphicRaycaster;
        private TextMeshProUGUI agree_text;
        private TextMeshProUGUI back_text;
        /// <summary>
        /// Cleared on confirm so that late key, hover or click events are ignored; Show sets it
        /// again.
        /// </summary>
        private bool isCanInput = true;
        private void Awake()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            name_text = transform.Find("name").GetComponent<TextMeshProUGUI>();
            
            // The title text is set once here, in the language that is current at Awake.
            name_text.text = UITextCtrl.Instance.challenge_str[GameSettingMgr.singleton.language];

            intro_1 = transform.Find("intro/intro/intro_1");
            intro_1_icon = transform.Find("intro/intro/intro_1/intro_icon").GetComponent<Image>();
            intro_1_text = transform.Find("intro/intro/intro_1/intro_text").GetComponent<TextMeshProUGUI>();

            intro_2 = transform.Find("intro/intro/intro_2");
            intro_2_icon = transform.Find("intro/intro/intro_2/intro_icon").GetComponent<Image>();
            intro_2_text = transform.Find("intro/intro/intro_2/intro_text").GetComponent<TextMeshProUGUI>();

            intro_3 = transform.Find("intro/intro/intro_3");
            intro_3_icon = transform.Find("intro/intro/intro_3/intro_icon").GetComponent<Image>();
            intro_3_text = transform.Find("intro/intro/intro_3/intro_text").GetComponent<TextMeshProUGUI>();

            agree_text = transform.Find("Save/action_name").GetComponent<TextMeshProUGUI>();
            back_text = transform.Find("Back/action_name").GetComponent<TextMeshProUGUI>();
        }

        public void Show()
        {
            InitTaskList();
            ContentUnlock();
            ShowSelectItem();

            // GetComponent returns null when no raycaster is attached, and null tests false here.
            if (!transform.parent.GetComponent<GraphicRaycaster>())
            {
                transform.parent.gameObject.AddComponent<GraphicRaycaster>();
                bAddGraphicRaycaster = true;
            }

            isCanInput = true;
            InputListeningSub.GetInstance().addObserver(this);
            old_inputLayer = ddSystem.inputCtrl.inputLayer;
            ddSystem.inputCtrl.inputLayer = InputController.InputLayer.Listener;
        }

        //1, 2, 3
        private void InitTaskList()
        {
            List<int> taskList = DailyTaskMgr.Instance.GetLocalTaskList();
            // With no local task list, task 0 is shown alone.
            if (taskList == null)
            {
                List<int> temp = new List<int>();
                temp.Add(0);
                taskList = temp;
            }

            // Both rows are enabled again on every Show, because an earlier Show may have hidden
            // them.
            intro_2.gameObject.SetActive(true);
            intro_3.gameObject.SetActive(true);

            // One task shows row 1, and two tasks show rows 1 and 2. Any other count fills all
            // three rows from the first three entries.
            if (taskList.Count == 1)
            {
                DailyTaskMgr.DailyTaskInfo task_0 = DailyTaskMgr.Instance.dailyTaskInfoList[taskList[0]];
                intro_1_icon.sprite = task_0.icon;
                intro_1_text.text = task_0.intro[GameSettingMgr.singleton.language];

                intro_2.gameObject.SetActive(false);
                intro_3.gameObject.SetActive(false);
            }
            else if (taskList.Count == 2)
            {
                DailyTaskMgr.DailyTaskInfo task_0 = DailyTaskMgr.Instance.dailyTaskInfoList[taskList[0]];
                intro_1_icon.sprite = task_0.icon;
                intro_1_text.text = task_0.intro[GameSettingMgr.singleton.language];

                DailyTaskMgr.DailyTaskInfo task_1 = DailyTaskMgr.Instance.dailyTaskInfoList[taskList[1]];
                intro_2_icon.sprite = task_1.icon;
                intro_2_text.text = task_1.intro[GameSettingMgr.singleton.language];

                intro_3.gameObject.SetActive(false);
            }
            else
            {
                DailyTaskMgr.DailyTaskInfo task_0 = DailyTaskMgr.Instance.dailyTaskInfoList[taskList[0]];
                intro_1_icon.sprite = task_0.icon;
                intro_1_text.text = task_0.intro[GameSettingMgr.singleton.language];

                DailyTaskMgr.DailyTaskInfo task_1 = DailyTaskMgr.Instance.dailyTaskInfoList[taskList[1]];
                intro_2_icon.sprite = task_1.icon;
                intro_2_text.text = task_1.intro[GameSettingMgr.singleton.language];

                DailyTaskMgr.DailyTaskInfo task_2 = DailyTaskMgr.Instance.dailyTaskInfoList[taskList[2]];
                intro_3_icon.sprite = task_2.icon;
                intro_3_text.text = task_2.intro[GameSettingMgr.singleton.language];
            }
        }

        private void ContentUnlock()
        {
            back_text.text = UITextCtrl.Instance.back_str[GameSettingMgr.singleton.language];
            // If the player has already agreed, the Save button's label switches to the decline
            // text and the cursor starts on index 1; otherwise it starts on index 0.
            if (DailyTaskMgr.Instance.IsAgree)
            {
                m_index = 1;
                agree_text.text = UITextCtrl.Instance.challenge_disagree_str[GameSettingMgr.singleton.language];
            }
            else
            {
                m_index = 0;
                agree_text.text = UITextCtrl.Instance.challenge_agree_str[GameSettingMgr.singleton.language];
            }
        }

        public void HandleInput(InputController.KeyType input)
        {
            if (!isCanInput)
            {
                return;
            }
            switch (input)
            {
                case InputController.KeyType.Left:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    if (m_index == 0)
                    {
                        // Left wraps from index 0 to the last item; with two items, 0 goes to 1
                        // and 1 goes to 0.
                        m_index = menu_list.Count - 1;
                    }
                    else
                    {
                        m_index = (m_index - 1) % menu_list.Count;
                    }
                    ShowSelectItem();
                    break;
                case InputController.KeyType.Right:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                    // Right wraps with modulo; with two items, (1 + 1) % 2 = 0.
                    m_index = (m_index + 1) % menu_list.Count;
                    ShowSelectItem();
                    break;
                case InputController.KeyType.PickUp:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    ComfirmItem();
                    break;
            }
        }

        private void ShowSelectItem()
        {
            for (int i = 0; i < menu_list.Count; i++)
            {
                // Only the item at m_index stays active, so the active menu object marks the
                // current selection.
                if (i == m_index)
                {
                    menu_list[i].SetActive(true);
                }
                else
                {
                    menu_list[i].SetActive(false);
                }
            }
        }

        private void ComfirmItem()
        {
            // The input layer is handed back, the listener is removed and the flag is cleared
            // before the choice is sent, so later presses cannot confirm a second time.
            ddSystem.inputCtrl.inputLayer = old_inputLayer;
            InputListeningSub.GetInstance().removeObserver(this);
            isCanInput = false;
            // Index 0 sends ClickDialog 0 and index 1 sends ClickDialog 1 to talker. Any other
            // index sends nothing, but the cleanup still runs.
            switch (m_index)
            {
                case 0:
                    Confirm();
                    break;
                case 1:
                    Cancel();
                    break;
            }
            if (bAddGraphicRaycaster)
            {
                bAddGraphicRaycaster = false;
                Destroy(transform.parent.gameObject.GetComponent<GraphicRaycaster>());
            }
        }

        private void Confirm()
        {
            talker.SendMessage("ClickDialog", 0);
        }

        private void Cancel()
        {
            talker.SendMessage("ClickDialog", 1);
        }

        public void MenuOver(int index)
        {
            if (!isCanInput)
            {
                return;
            }
            // Hover moves the selection without confirming it; an index outside menu_list leaves
            // every item inactive.
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
            m_index = index;
            ShowSelectItem();
        }

        public void MenuClick(int index)
        {
            if (!isCanInput)
            {
                return;
            }
            // A click selects the item and confirms it at once, with the same cleanup as a key
            // press.
            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
            m_index = index;
            ShowSelectItem();
            ComfirmItem();
        }



        public void onNotify(ObEvent obEvent)
        {
            ObEventType event_type = obEvent.type;
            switch (event_type)
            {
                case ObEventType.ButtomWasPressed:
                    // Only button-press events are handled; their payload is cast to
                    // InputListeningData to read the key.
                    InputListeningData data = (InputListeningData)obEvent.obj;
                    HandleInput(data.input_key);
                    break;
            }
        }
        
        public void ClearSelfFromSub()
        {
            InputListeningSub.GetInstance().removeObserver(this);
        }

        private void OnDestroy()
        {
            // Unsubscribing here stops the subject from notifying a destroyed object.
            ClearSelfFromSub();
        }
    }
}
