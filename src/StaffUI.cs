/*
 * Shows the credits panel and scrolls its content up and back in a loop. Show finds each text
 * field by its child path, fills it from the localized strings and starts the scroll; Update then
 * moves content_obj between start_y and end_y, pausing at each end. The panel is opened either by
 * the settings menu, which hands it input until PickUp or Escape, or during story playback, where
 * the back button is hidden and the menu canvas is raised to sorting order 101. Hiding always asks
 * the parent SettingUI to bring its menu list back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace Solvenex
{
    public class StaffUI : MonoBehaviour
    {
        #region UI夹具
        public TextMeshProUGUI staff_name_text;

        public TextMeshProUGUI develop_name_text;
        public TextMeshProUGUI music_name_text;
        public TextMeshProUGUI publisher_name_text;
        public TextMeshProUGUI localization_name_text;

        public TextMeshProUGUI develop_content_text;
        public TextMeshProUGUI music_content_text;
        public TextMeshProUGUI publisher_content_text;
        public TextMeshProUGUI localization_content_text;

        public Image back_btn;
        public TextMeshProUGUI back_btn_text;

        public Transform content_obj;

        private DDSystem ddSystem;

        /// <summary>
        /// tar_pos shows the panel; far_pos parks it out of view while it is hidden.
        /// </summary>
        private Vector3 tar_pos = Vector3.zero;
        private Vector3 far_pos = new Vector3(-10000, -10000, 0);

        /// <summary>
        /// Scroll state used by Update: the direction, the two y limits of content_obj, and the
        /// seconds left in the current pause.
        /// </summary>
        private bool isStartScroll = false;
        private float start_y = 0.0f;
        private float end_y = 400.0f;
        private bool scroll_down = false;
        private float wait_timer = 0.0f;
        #endregion

        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        #region 正常游戏模式下的展示
        public void Show()
        {
            if (ddSystem == null)
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            // The fields are looked up again on every Show, replacing anything assigned in the
            // inspector, so every child path below must exist.
            staff_name_text = transform.Find("staff_name_text").GetComponent<TextMeshProUGUI>();

            develop_name_text = transform.Find("Content_View/content/develop/name_text").GetComponent<TextMeshProUGUI>();
            develop_content_text = transform.Find("Content_View/content/develop/content_text").GetComponent<TextMeshProUGUI>();

            music_name_text = transform.Find("Content_View/content/music/name_text").GetComponent<TextMeshProUGUI>();
            music_content_text = transform.Find("Content_View/content/music/content_text").GetComponent<TextMeshProUGUI>();

            publisher_name_text = transform.Find("Content_View/content/publisher/name_text").GetComponent<TextMeshProUGUI>();
            publisher_content_text = transform.Find("Content_View/content/publisher/content_text").GetComponent<TextMeshProUGUI>();

            localization_name_text = transform.Find("Content_View/content/localization/name_text").GetComponent<TextMeshProUGUI>();
            localization_content_text = transform.Find("Content_View/content/localization/content_text").GetComponent<TextMeshProUGUI>();

            transform.localPosition = tar_pos;
            gameObject.SetActive(true);

            staff_name_text.text = UITextCtrl.Instance.STAFF_str[GameSettingMgr.singleton.language];

            develop_name_text.text = UITextCtrl.Instance.develop_str[GameSettingMgr.singleton.language];
            music_name_text.text = UITextCtrl.Instance.music_sound_str[GameSettingMgr.singleton.language];
            publisher_name_text.text = UITextCtrl.Instance.publisher_str[GameSettingMgr.singleton.language];
            localization_name_text.text = UITextCtrl.Instance.localization_str[GameSettingMgr.singleton.language];
 
            // The localized content holds line breaks as the two characters backslash and n;
            // Replace turns them into real newlines.
            develop_content_text.text = UITextCtrl.Instance.develop_content_str[GameSettingMgr.singleton.language].Replace("\\n", "\n");
            music_content_text.text = UITextCtrl.Instance.music_content_str[GameSettingMgr.singleton.language].Replace("\\n", "\n");
            publisher_content_text.text = UITextCtrl.Instance.publisher_content_str[GameSettingMgr.singleton.language].Replace("\\n", "\n");
            localization_content_text.text = UITextCtrl.Instance.localization_content_str[GameSettingMgr.singleton.language].Replace("\\n", "\n");

            // Scrolling starts in the scroll_down direction after a 3 second pause, from wherever
            // content_obj currently sits.
            isStartScroll = true;
            scroll_down = true;
            wait_timer = 3;
        }

        private void Update()
        {
            if(isStartScroll)//开始滚动
            {
                // Both the pause and the movement count Time.fixedDeltaTime once per rendered
                // frame, not the frame's own duration.
                wait_timer -= Time.fixedDeltaTime;
                if (wait_timer > 0) return;

                Vector3 cur_pos = content_obj.localPosition;

                if (scroll_down)
                {
                    // Each frame adds 30 × fixedDeltaTime to y; past end_y, y is clamped to 400,
                    // the direction flips and a 3 second pause starts. For example, from y 399.8
                    // with a 0.02 step, y would reach 400.4 and is set to 400.
                    cur_pos.y += 30 * Time.fixedDeltaTime;
                    if (cur_pos.y > end_y)
                    {
                        cur_pos.y = end_y;
                        content_obj.localPosition = cur_pos;
                        scroll_down = false;
                        wait_timer = 3;
                    }
                }
                else
                {
                    // The way back moves 600 × fixedDeltaTime per frame, 20 times faster, and
                    // stops at start_y 0 with another 3 second pause.
                    cur_pos.y -= 600 * Time.fixedDeltaTime;
                    if (cur_pos.y < start_y)
                    {
                        cur_pos.y = start_y;
                        content_obj.localPosition = cur_pos;
                        scroll_down = true;
                        wait_timer = 3;
                    }
                }
                content_obj.localPosition = cur_pos;
            }

        }

        private IEnumerator ScrollTimer()
        {
            yield return new WaitForSecondsRealtime(0.5f);
            Debug.LogWarning("ScrollTimer");
            while (true)
            {
                Vector3 cur_pos = content_obj.localPosition;
                cur_pos.y += 100 * Time.deltaTime;
                if (cur_pos.y > end_y)
                {
                    cur_pos.y = end_y;
                    content_obj.localPosition = cur_pos;
                }
                else
                {
                    content_obj.localPosition = cur_pos;
                    yield return new WaitForFixedUpdate();
                    continue;
                }

                while (true)
                {
                    cur_pos = content_obj.localPosition;
                    cur_pos.y -= 400 * Time.deltaTime;
                    if (cur_pos.y < start_y)
                    {
                        cur_pos.y = start_y;
                        content_obj.localPosition = cur_pos;
                        break;
                    }

                    content_obj.localPosition = cur_pos;
                    yield return new WaitForFixedUpdate();
                }
                yield return new WaitForFixedUpdate();
            }
        }
        #endregion

        #region 剧情播放模式下的展示
        /// <summary>
        /// Shows the same content as Show, but hides the back button's parent and raises the menu
        /// canvas to sorting order 101, so the credits draw over canvases with a lower order.
        /// </summary>
        public void ShowInStory()
        {
            Show();

            back_btn.transform.parent.gameObject.SetActive(false);

            UIMgr.Instance.menuUICanvas.GetComponent<Canvas>().sortingOrder = 101;
        }

        /// <summary>
        /// Undoes ShowInStory: the sorting order goes back to 8 and the back button returns.
        /// </summary>
        public void HideInStroy()
        {
            Hide();
            UIMgr.Instance.menuUICanvas.GetComponent<Canvas>().sortingOrder = 8;
            back_btn.transform.parent.gameObject.SetActive(true);
        }
        #endregion

        /// <summary>
        /// Needs a SettingUI on the parent, whose menu list it moves back on screen.
        /// </summary>
        public void Hide()
        {
            transform.localPosition = far_pos;
            gameObject.SetActive(false);
            transform.parent.GetComponent<SettingUI>().ShowMenu();
            Debug.LogWarning("Hide");
        }

        /// <summary>
        /// PickUp and Escape both close the panel and clear the parent's isOtherCtrl, so the
        /// settings menu reads input again.
        /// </summary>
        public void HandleInput(InputController.KeyType input)
        {
            switch (input)
            {
                case InputController.KeyType.PickUp:
                case InputController.KeyType.EXIT:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    Hide();
                    ReturnContrlToParent();
                    break;
                default:
                    break;
            }
        }

        #region UI控制
        public void MouseOver()
        {
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
            // Hovering activates the back_btn image object.
            back_btn.gameObject.SetActive(true);
        }

        public void MouseClick()
        {
            ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
            Hide();
        }
        #endregion
        void ReturnContrlToParent()
        {
            transform.parent.GetComponent<SettingUI>().isOtherCtrl = false;
        }
    }
}
