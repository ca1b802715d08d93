/*
 * Shows a yes/no dialog about replacing a key binding and reports the answer by message.
 * current_index 0 is No and 1 is Yes; Show resets it to No, and keyboard, mouse and networked
 * input then move it. Confirm hides the dialog and broadcasts ChoiceEnd, true for Yes, to
 * sendMsgObj and its children, where sendMsgObj defaults to the parent. Mouse actions also notify
 * sendMsgObj itself. The caller must set tips_string before Show, since nothing here fills it.
 */
using UnityEngine;
using InControl;
using TMPro;

namespace Solvenex
{
    /// <summary>
    /// It's a dialog window to ask whether replace existing key bindings.
    /// </summary>
    public class SameKeyTips : MonoBehaviour
    {

        TextMeshProUGUI tips_text;
        TextMeshProUGUI no_text;
        TextMeshProUGUI yes_text;
        /// <summary>
        /// Set by the caller; Show copies these strings into the texts.
        /// </summary>
        [System.NonSerialized]
        public string tips_string;
        [System.NonSerialized]
        public string no_string;
        [System.NonSerialized]
        public string yes_string;
        /// <summary>
        /// 0 selects No and 1 selects Yes.
        /// </summary>
        int current_index;
        private DDSystem ddSystem;
        [System.NonSerialized]
        public Transform sendMsgObj;

        // Start is called before the first frame update
        void Start()
        {

            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            // Keeps a sendMsgObj assigned before Start; otherwise messages go to the parent.
            if (sendMsgObj == null)
            {
                sendMsgObj = transform.parent;
            }
        }

        // input made on the other machine; the selection sent with it is applied here
        public void HandleInputOnNet(UIInputEventMessage uiInputEvent)
        {
            // Parses the enum by name from the message, so the names must match, and Enum.Parse
            // throws on an unknown one. Left and Right apply the sender's selected_index instead
            // of toggling; all other inputs do nothing here, so networked input never confirms.
            InputController.KeyType input = (InputController.KeyType)System.Enum.Parse(typeof(InputController.KeyType), uiInputEvent.input_key.ToString());

            switch (input)
            {
                case InputController.KeyType.Left:
                case InputController.KeyType.Right:
                    {
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                        current_index = uiInputEvent.selected_index;
                        ShowSelected();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Left and Right both toggle between the two choices, and EXIT answers No regardless of
        /// the selection. Returns the selection after handling, which after a confirm is the value
        /// that was confirmed.
        /// </summary>
        public int HandleInput(InputController.KeyType input)
        {
            switch (input)
            {
                case InputController.KeyType.Left:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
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
                case InputController.KeyType.Right:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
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
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    Confirm();
                    break;
                case InputController.KeyType.EXIT:
                    current_index = 0;
                    Confirm();
                    break;

                default:
                    break;
            }
            return current_index;
        }
        void ShowSelected()
        {
            if (current_index == 0)
            {
                // Turns on the Image found under the button object holding each text (the text's
                // parent), one on and the other off.
                no_text.transform.parent.GetComponentInChildren<UnityEngine.UI.Image>().enabled = true;
                yes_text.transform.parent.GetComponentInChildren<UnityEngine.UI.Image>().enabled = false;
            }
            else
            {
                no_text.transform.parent.GetComponentInChildren<UnityEngine.UI.Image>().enabled = false;
                yes_text.transform.parent.GetComponentInChildren<UnityEngine.UI.Image>().enabled = true;
            }
        }

        void Confirm()
        {
            bool isConfirm = false;

            if (current_index == 0)
            {
                isConfirm = false;
            }
            else
            {
                isConfirm = true;
            }

            Hide();
            // ChoiceEnd is looked up by name on sendMsgObj and all its children. Without
            // DontRequireReceiver, Unity logs an error if nothing receives it.
            sendMsgObj.BroadcastMessage("ChoiceEnd", isConfirm);
        }

        bool isInitTextStr;

        /// <summary>
        /// Runs once. Finds the children "tips_str", "no_text/Text" and "yes_text/Text", and
        /// overwrites the yes/no strings in the current language, replacing any set before the
        /// first Show.
        /// </summary>
        void InitTextStr()
        {
            if (isInitTextStr)
            {
                return;
            }
            isInitTextStr = true;
            tips_text = transform.Find("tips_str").GetComponent<TextMeshProUGUI>();
            no_text = transform.Find("no_text/Text").GetComponent<TextMeshProUGUI>();
            yes_text = transform.Find("yes_text/Text").GetComponent<TextMeshProUGUI>();
            no_string = UITextCtrl.Instance.no_str[GameSettingMgr.singleton.language];
            yes_string = UITextCtrl.Instance.yes_str[GameSettingMgr.singleton.language];
        }

        /// <summary>
        /// Gates only the mouse handlers; HandleInput and HandleInputOnNet ignore it.
        /// </summary>
        private bool isCanInput = true;
        public void Show(bool isCanInput = true)
        {
            this.isCanInput = isCanInput;
            InitTextStr();

            gameObject.SetActive(true);
            current_index = 0;
            ShowSelected();
            tips_text.text = tips_string;
            no_text.text = no_string;
            yes_text.text = yes_string;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void MouseOver(int index)
        {
            if (!isCanInput)
            {
                return;
            }
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
            current_index = index;
            ShowSelected();
            // Notifies only components on sendMsgObj itself, and a missing receiver is allowed.
            // The index is not range-checked; any value other than 0 highlights Yes and confirms
            // as Yes.
            sendMsgObj.SendMessage("HandleMouseOverInputFromChild", index, SendMessageOptions.DontRequireReceiver);
        }
        public void MouseClick()
        {
            if (!isCanInput)
            {
                return;
            }
            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
            // The notification goes out before Confirm and carries the index being confirmed.
            sendMsgObj.SendMessage("HandleMouseClickInputFromChild", current_index, SendMessageOptions.DontRequireReceiver);
            Confirm();
        }
    }
}
