/*
 * Shows a hint: the icon for the key bound to one action plus localized text, optionally pulsing
 * both. ShowInMenu looks the key up in the menu mappings and ShowInGame in the gameplay ones, each
 * picking the joystick or keyboard variant. Both find DDSystem and the text lazily, so they work
 * before Start. Update fades the text and the icon together while isShowEffect is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex {
    public class KeyTipsUI : MonoBehaviour {
        public KeySpriteUI keySpriteUI;
        private TMPro.TextMeshProUGUI tips_text;
        [NonSerialized]
        public DictionaryOfGameLanguageAndString tips_str;
        /// <summary>
        /// Action whose bound key is displayed.
        /// </summary>
        public InputController.KeyType key;
        private DDSystem ddSystem;

        private float transparentTimer;
        private float transparentTime = 1f;

        private float waitTimer;
        private float waitTime = 0.8f;
        private bool isWait;
        private bool isShowEffect;
        private void Start() {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            tips_text = transform.Find("tips_text").GetComponent<TMPro.TextMeshProUGUI>();
        }

        public void ShowInMenu(bool isUseJoystick, bool isShowEffect = false) {
            if(ddSystem == null) {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            if(tips_text == null) {
                tips_text = transform.Find("tips_text").GetComponent<TMPro.TextMeshProUGUI>();
            }
            if(isUseJoystick) {
                keySpriteUI.SetInfo(ddSystem.inputMapping.GetMenuJoystickInfo(this.key));
            } else {
                keySpriteUI.SetInfo(ddSystem.inputMapping.GetMenuKeyInfo(this.key));
            }
            tips_text.text = tips_str[GameSettingMgr.singleton.language];
            // Passing false stops the pulse but leaves the current alpha in place.
            this.isShowEffect = isShowEffect;
            if(this.isShowEffect) {
                transparentTimer = 0;
            }
        }

        public void ShowInGame(bool isUseJoystick, bool isShowEffect = false) {
            if(ddSystem == null) {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            if(tips_text == null) {
                tips_text = transform.Find("tips_text").GetComponent<TMPro.TextMeshProUGUI>();
            }
            if(isUseJoystick) {
                keySpriteUI.SetInfo(ddSystem.inputMapping.GetJoystickInfo(this.key));
            } else {
                keySpriteUI.SetInfo(ddSystem.inputMapping.GetKeyInfo(this.key));
            }
            tips_text.text = tips_str[GameSettingMgr.singleton.language];
            this.isShowEffect = isShowEffect;
            if(this.isShowEffect) {
                transparentTimer = 0;
            }
        }

        public void StopEffect() {
            // Stops pulsing; the text and icon keep whatever alpha the last Update wrote.
            transparentTimer = 0;
            isShowEffect = false;
        }

        private void Update() {
            if(isShowEffect) {
                if(!isWait) {
                    // Time.deltaTime scales with Time.timeScale, so this pulse freezes when the
                    // time scale is zero.
                    transparentTimer += Time.deltaTime;
                    if(transparentTimer >= transparentTime) {
                        transparentTimer = 0;
                        isWait = true;
                    }
                    // Alpha is |cos(t·π)|: 1 at 0 s, 0 at 0.5 s and 1 at 1 s, so the hint fades
                    // fully out and back in. After the reset it holds at 1 through the 0.8 s wait.
                    float alpha = Mathf.Cos(transparentTimer / transparentTime * Mathf.PI);
                    alpha = Mathf.Abs(alpha);
                    Color color = tips_text.color;
                    color.a = alpha;
                    tips_text.color = color;
                    keySpriteUI.SetAlpha(alpha);
                } else {
                    waitTimer += Time.deltaTime;
                    if(waitTimer >= waitTime) {
                        isWait = false;
                        waitTimer = 0;
                    }
                }
            }
        }
    }
}
