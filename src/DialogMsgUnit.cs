/*
 * One entry of the quick-chat menu. SetTips must run first because it finds the "tips" text that
 * BeSelected and HideSelected recolor.
 */
using UnityEngine;
using TMPro;

using UnityEngine.UI;

namespace Solvenex
{
	public class DialogMsgUnit : MonoBehaviour {
		
		private TextMeshProUGUI tips_text;

        public Image selected_image;

        public void BeSelected() {
            tips_text.color = Color.yellow;
            selected_image.enabled = true;
        }
        public void HideSelected() {
            tips_text.color = Color.white;
            selected_image.enabled = false;
        }
        public void SetTips(string tips) {
            if (tips_text == null) {
                tips_text = transform.Find("tips").GetComponent<TextMeshProUGUI>();
            }
            // Phrases that reach the limit are cut and get "..." appended: 8 characters in
            // Simplified Chinese, 20 otherwise. A 25-character English phrase shows its first 20
            // characters plus "...".
            int length = 20;
            if (GameSettingMgr.singleton.language == GameLanguage.SimplifiedChinese) {
                length = 8;
            }
            if (tips.Length >= length) {
                tips_text.text = tips.Substring(0 , length) + "...";
            }
            else {
                tips_text.text = tips;
            }
		}
	}
	
} // Solvenex
