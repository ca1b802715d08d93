/**
 * @brief 玩家按键操作提示UI
 * 
 */

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    /// <summary>
    /// Moves a key prompt on screen, with a sprite chosen by input device and text chosen by
    /// language, then pulses its alpha until hidden; Start must run before ShowTips because it
    /// caches the child text and image.
    /// </summary>
    public class TipsUI : MonoBehaviour
    {
        /*** 键盘操作按键贴图 ***/
        public DictionaryOfKeyTypeAndSprite m_keyBoardImage;
        /*** 手柄操作按键贴图 ***/
        public DictionaryOfKeyTypeAndSprite m_joystickImage;

        /*** 提示文本框的、图片框 ***/
        private TextMeshProUGUI last_text;
        private Image buttom_image;

        /*** 提示隐藏的位置 ***/
        private Vector3 farPos = new Vector3(-1000, -1000, 0);
        /*** 提示显示的位置 ***/
        private Vector3 tarPos = new Vector3(-238, 37, 0);

        /*** 提示消失动画过渡时间 ***/
        private float transparentTime = 1f;
        /*** 提示消失动画等待时间 ***/
        private float waitTime = 0.8f;
        /// <summary>
        /// Seconds into the current fade; reset to 0 at each fade end, in ShowTips and in HideTips.
        /// </summary>
        private float transparentTimer;
        private float waitTimer;
        /// <summary>
        /// True during the pause between fades; ShowTips and HideTips do not change it.
        /// </summary>
        private bool isWait;
        /// <summary>
        /// Turns the whole fade-and-pause cycle on or off; only ShowTips sets it and only HideTips
        /// clears it.
        /// </summary>
        private bool isShowEffect;
        
        /*** 提示内容 ***/
        public DictionaryOfGameLanguageAndString text_content;

        private void Start()
        {
            last_text = transform.Find("Last_Text").GetComponent<TextMeshProUGUI>();
            buttom_image = transform.Find("Buttom_Image").GetComponent<Image>();
        }

        private void Update()
        {
            if (isShowEffect)
            {
                //提示消失的动画效果处理
                if (!isWait)
                {
                    transparentTimer += Time.deltaTime;
                    if (transparentTimer >= transparentTime)
                    {
                        transparentTimer = 0;
                        isWait = true;
                    }
                    // Alpha follows cos from 1, through 0 at half of transparentTime, to -1 at the
                    // end; at 0.25 s it is about 0.71. On the frame the timer wraps, val is
                    // computed from 0, so alpha snaps back to 1 and holds through the 0.8 s pause.
                    float val = Mathf.Cos(transparentTimer / transparentTime * Mathf.PI);
                    Color temp = last_text.color;
                    temp.a = val;
                    last_text.color = temp;
                    temp = buttom_image.color;
                    temp.a = val;
                    buttom_image.color = temp;
                }
                else
                {
                    waitTimer += Time.deltaTime;
                    if (waitTimer >= waitTime)
                    {
                        isWait = false;
                        waitTimer = 0;
                    }
                }
            }
        }

        /**
         * @brief 显示按键操作提示
         * @param key 需要提示的操作键
         */
        [DoNotRename]
        public void ShowTips(InputController.KeyType key)
        {
            isShowEffect = true;
            // Restarting the timer makes the next fade begin at alpha 1; if a pause is under way,
            // that pause finishes first.
            transparentTimer = 0;
            GetComponent<RectTransform>().anchoredPosition = tarPos;
            last_text.text = text_content[GameSettingMgr.singleton.language];
            // Picks the joystick or keyboard sprite table by the current input setting.
            if (GameSettingMgr.singleton.isUseJoystick)
            {
                buttom_image.sprite = m_joystickImage[key];
            }
            else
            {
                buttom_image.sprite = m_keyBoardImage[key];
            }
        }

        /**
         * @brief 重置
         */
        public void HideTips()
        {
            // Parking the tip far off screen hides it while the object stays active, so Update
            // keeps running with the cycle switched off.
            GetComponent<RectTransform>().anchoredPosition = farPos;
            transparentTimer = 0;
            isShowEffect = false;
        }
    }
}
