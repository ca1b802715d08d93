/*
 * Drives one binding row: it shows the bound key as a scaled icon, or hides it, and pulses the
 * action label while the row is selected. Each public method calls Init first because rows can be
 * filled before Start runs. Update animates only while isShowEffect is set, alternating a fade
 * phase and a hold phase.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex {
    public class KeyInfoUI : MonoBehaviour {
        private TMPro.TextMeshProUGUI action_text;
        private Image key_image;
        private TMPro.TextMeshProUGUI key_text;
        /// <summary>
        /// Target size passed to UIMgr.SpriteScale for the key icon.
        /// </summary>
        private int spriteSize = 75;

        private float transparentTimer;
        private float transparentTime = 2f;

        private float waitTimer;
        private float waitTime = 0.5f;
        private bool isWait;
        private bool isShowEffect;

        private void Start() {
            Init();
        }

        private void Init() {
            if(action_text == null) {
                action_text = transform.Find("action_name").GetComponent<TMPro.TextMeshProUGUI>();
            }
            if(key_image == null) {
                key_image = transform.Find("key_image").GetComponent<Image>();
            }
            if(key_text == null) {
                key_text = transform.Find("key_image/key_name").GetComponent<TMPro.TextMeshProUGUI>();
            }
        }

        private void Update() {
            if(isShowEffect) {
                if(!isWait) {
                    transparentTimer += RealTime.deltaTime;
                    if(transparentTimer >= transparentTime) {
                        transparentTimer = 0;
                        isWait = true;
                    }
                    // Alpha is |cos(t/2·π)| + 0.2: 1.2 at 0 s, about 0.91 at 0.5 s, 0.2 at 1 s and
                    // back to 1.2 at 2 s. After a reset t is 0, so the hold phase keeps alpha at
                    // 1.2.
                    float alpha = Mathf.Abs(Mathf.Cos(transparentTimer / transparentTime * Mathf.PI)) + 0.2f;
                    Color color = action_text.color;
                    color.a = alpha;
                    action_text.color = color;
                } else {
                    // Holds for waitTime (0.5 s) before the next fade starts.
                    waitTimer += RealTime.deltaTime;
                    if(waitTimer >= waitTime) {
                        isWait = false;
                        waitTimer = 0;
                    }
                }
            }
        }

        public void SetInfo(KeyBoardInfo keyBoardInfo) {
            Init();
            // A null sprite hides both the icon and its name label, as for an unbound action.
            if(keyBoardInfo.sprite == null) {
                key_image.enabled = false;
                key_text.enabled = false;
            } else {
                key_image.enabled = true;
                key_text.enabled = true;
                key_image.sprite = keyBoardInfo.sprite;
                key_text.text = keyBoardInfo.name;
                UIMgr.SpriteScale(key_image, keyBoardInfo.sprite, spriteSize);
            }
        }

        public void SetInfo(Sprite sprite) {
            Init();
            if(sprite == null) {
                key_image.enabled = false;
                key_text.enabled = false;
            } else {
                key_image.enabled = true;
                key_text.enabled = true;
                key_image.sprite = sprite;
                // Sprite-only bindings show no name text.
                key_text.text = string.Empty;
                UIMgr.SpriteScale(key_image, sprite, spriteSize);
            }
        }

        public void HideSelected() {
            Init();
            action_text.color = Color.white;
            // Restores plain white and stops the pulse; isWait and waitTimer are left as they are.
            transparentTimer = 0;
            isShowEffect = false;
        }

        public void BeSelected() {
            Init();
            isShowEffect = true;
            // Sets the colour to yellow; Update then changes only its alpha.
            action_text.color = Color.yellow;
            transparentTimer = 0;
        }
    }
}
