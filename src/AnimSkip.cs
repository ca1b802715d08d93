/*
 * Displays a pulsing skip prompt made of localized text and a key icon. ShowTips activates the
 * object, fills the text, picks a joystick or keyboard icon for the EXIT action and starts the
 * pulse. Update then fades the text and icon together until HideTips deactivates the object and
 * stops the effect. DDSystem is looked up in Start and again lazily in ShowTips, because ShowTips
 * can run while the object is still inactive and its Start has not yet run.
 */
using OPS.Obfuscator.Attribute;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class AnimSkip : MonoBehaviour
    {
        /// <summary>
        /// Length in seconds of one fade-out and fade-in pulse.
        /// </summary>
        private float transparentTime = 1f;
        /// <summary>
        /// Pause in seconds between pulses; alpha is not updated during it, so it stays at 1.
        /// </summary>
        private float waitTime = 0.8f;
        private DictionaryOfGameLanguageAndString skip_tips;
        private TextMeshProUGUI tips_text;
        public Transform key_obj;
        private bool isUseJoystick;
        private DDSystem ddSystem;

        private float transparentTimer;
        private float waitTimer;
        private bool isWait;
        private bool isShowEffect;

        void Start()
        {
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (isShowEffect)
            {
                if (!isWait)
                {
                    transparentTimer += Time.deltaTime;
                    if (transparentTimer >= transparentTime)
                    {
                        transparentTimer = 0f;
                        isWait = true;
                    }
                    // With transparentTime 1, this gives 1 at t=0, 0 at t=0.5 and 1 again at t=1.
                    // On the frame the timer wraps, it is reset to 0 first, so the pause starts
                    // fully opaque.
                    float alpha = Mathf.Cos(transparentTimer / transparentTime * Mathf.PI);
                    alpha = Mathf.Abs(alpha);
                    Color color = tips_text.color;
                    color.a = alpha;
                    tips_text.color = color;
                    key_obj.GetComponent<KeySpriteUI>().SetAlpha(alpha);
                }
                else
                {
                    waitTimer += Time.deltaTime;
                    if (waitTimer >= waitTime)
                    {
                        isWait = false;
                        waitTimer = 0f;
                    }
                }
            }
        }
        [DoNotRename]
        public void ShowTips()
        {
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            if (tips_text == null)
            {
                tips_text = transform.Find("tips_text").GetComponent<TextMeshProUGUI>();
            }
            // Only the first joystick name is checked; an empty name there counts as no joystick.
            if (Input.GetJoystickNames().Length > 0 && Input.GetJoystickNames()[0] != string.Empty)
            {
                isUseJoystick = true;
            }
            else
            {
                isUseJoystick = false;
            }
            gameObject.SetActive(true);
            tips_text.text = UITextCtrl.Instance.skip_str[GameSettingMgr.singleton.language];
            if (isUseJoystick)
            {
                key_obj.GetComponent<KeySpriteUI>().SetInfo(ddSystem.inputMapping.GetJoystickInfo(InputController.KeyType.EXIT));
            }
            else
            {
                key_obj.GetComponent<KeySpriteUI>().SetInfo(ddSystem.inputMapping.GetKeyInfo(InputController.KeyType.EXIT));
            }
            // The timer restarts only when the pulse was off, so repeated calls while the prompt
            // is visible do not make the fade jump.
            if (!isShowEffect)
            {
                isShowEffect = true;
                transparentTimer = 0f;
            }
        }

        public void HideTips()
        {
            gameObject.SetActive(false);
            isShowEffect = false;
            // Resetting here makes the next ShowTips begin from full opacity.
            transparentTimer = 0f;
        }
    }
}
