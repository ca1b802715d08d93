/*
 * Shows a key icon with an optional name label and hides both when no sprite is given; KeyTipsUI
 * fills it and fades it through SetAlpha. key_image comes from the Inspector, while key_text is
 * found lazily because SetInfo can run before Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex {
    public class KeySpriteUI : MonoBehaviour {
        public Image key_image;
        private TMPro.TextMeshProUGUI key_text;
		
		private string key_name_str;
        /// <summary>
        /// Size passed to UIMgr.SpriteScale; it is public so each instance can set its own.
        /// </summary>
        public int spriteSize = 100;
        private void Start() {
            if(key_text == null) {
                key_text = transform.Find("key_name").GetComponent<TMPro.TextMeshProUGUI>();
            }
        }
        public void SetInfo(KeyBoardInfo keyBoardInfo) {
            if(key_text == null) {
                key_text = transform.Find("key_name").GetComponent<TMPro.TextMeshProUGUI>();
            }
            if(keyBoardInfo.sprite == null) {
                key_image.enabled = false;
                key_text.enabled = false;
            } else {
				key_name_str = keyBoardInfo.name;
                key_image.enabled = true;
                key_text.enabled = true;
                key_image.sprite = keyBoardInfo.sprite;
                key_text.text = key_name_str;
                UIMgr.SpriteScale(key_image, keyBoardInfo.sprite, spriteSize);
            }
        }

        public void SetInfo(Sprite sprite) {
            if(key_text == null) {
                key_text = transform.Find("key_name").GetComponent<TMPro.TextMeshProUGUI>();
            }
            if(sprite == null) {
                key_image.enabled = false;
                key_text.enabled = false;
            } else {
				key_name_str = string.Empty;
                key_image.enabled = true;
                key_text.enabled = true;
                key_image.sprite = sprite;
                key_text.text = string.Empty;
                UIMgr.SpriteScale(key_image, sprite, spriteSize);
            }
        }

        public void SetAlpha(float alpha) {
            // Replaces the tint of both parts with white at this alpha, so any other colour set on
            // them is lost.
            key_image.color = new Color(1, 1, 1, alpha);
            key_text.color = new Color(1, 1, 1, alpha);
        }
    }
}
