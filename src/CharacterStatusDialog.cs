/*
 * Shows a character's speech bubble. ShowContent picks the text and background box sizes from the
 * message length and the language, moves the dialog on screen and starts a countdown. Update then
 * hides it once HideTime seconds have passed, by moving it far off screen. Start must have found
 * the child "content" Text before ShowContent is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
	// 角色说话框
	public class CharacterStatusDialog : MonoBehaviour {
		private Text contentText;

		public RectTransform bgTransform;

		/// <summary>
		/// Hiding moves the object to this position; it is never deactivated.
		/// </summary>
		private Vector3 farPos = new Vector3(10000,10000,10000);
		private Vector3 tarPos = new Vector3(150, -190, 0);

		private Vector2 contentOffset = new Vector2(0, -10);

		private const float FontSize = 25f;
		private const float BoxSize = 32f;

		private const int MinFontNum = 16;
		private const int maxFontNumPerLine = 20;
		private const int MaxFontNum = maxFontNumPerLine*3;
		
		private float HideTime = 2.5f;
		private float HideTimer;
		private bool isShowContent;
		
		void Start() {
			contentText = transform.Find("content").GetComponent<Text>();
		}
		void Update() {
			if (!isShowContent)	return;
			HideTimer -= Time.deltaTime;
			if (HideTimer <= 0) {
				HideDialog();
			}
		}
		
		public void HideDialog() {
			isShowContent = false;
			transform.localPosition = farPos;
		}
		public void ShowContent(string content) {
			contentText.resizeTextForBestFit = false;
			
			// The character count picks one of three layouts. Under 16 characters gives one short
			// line at least 8 characters wide. Up to MaxFontNum2 gives a two-row box 16 to 20
			// characters wide. Anything longer gets a fixed 600 by 130 text area.
			int conten_size = content.Length;
			Vector2 conten_size_v2 = new Vector2();
			Vector2 bg_size_v2 = new Vector2();
			
			int MaxFontNum2 = MaxFontNum;
			
			// Both branches set the same offset and size limits. Outside Simplified Chinese, the
			// long-text threshold rises from 60 to 70 characters.
			if (GameSettingMgr.singleton.language != GameLanguage.SimplifiedChinese) {
				contentOffset.y = 0f;
				MaxFontNum2 = 70;
				contentText.resizeTextMinSize = maxFontNumPerLine;
				contentText.resizeTextMaxSize = 30;
			}
			else {
				contentOffset.y = 0f;
				contentText.resizeTextMinSize = maxFontNumPerLine;
				contentText.resizeTextMaxSize = 30;
			}
			
			if (conten_size < MinFontNum) {
				int tmp_size = conten_size < 8 ? 8 : conten_size;
				conten_size_v2.x = tmp_size * FontSize;
				conten_size_v2.y = 1 * 70f;
				bg_size_v2.x = tmp_size * BoxSize;
				bg_size_v2.y = 1 * 130f;
				contentOffset.y += -75f;
			}
			else if (conten_size <= MaxFontNum2) {
				// Half the length sets the width, clamped to 16..20. For 30 characters, 15 is
				// raised to 16, so the text box is 16*25 = 400 wide and the background 16*32 =
				// 512.
				int font_num = conten_size/2;
				if (font_num < MinFontNum) {
					font_num = MinFontNum;
				}
				if (font_num > maxFontNumPerLine)	font_num = maxFontNumPerLine;
				conten_size_v2.x = font_num * FontSize;
				conten_size_v2.y = 1 * 130f;
				bg_size_v2.x = font_num * BoxSize;
				bg_size_v2.y = 1 * 200f;
				contentOffset.y -= 120f;
			}
			else {
				conten_size_v2.x = 600f;
				conten_size_v2.y = 130f;
				bg_size_v2.x = 690f;
				bg_size_v2.y = 220f;
				contentOffset.y += -125f;
			}
			
			bgTransform.sizeDelta = bg_size_v2;
			contentText.rectTransform.sizeDelta = conten_size_v2;
			contentText.rectTransform.localPosition = new Vector3(contentOffset.x, contentOffset.y, 0f);
			// Turns literal backslash-n sequences in the message into real line breaks.
			string tempstr = content.Replace ("\\n", "\n");
			contentText.text = tempstr;
			transform.localPosition = tarPos;
			isShowContent = true;
			// Each new message restarts the full countdown, so the newest message decides when the
			// bubble hides.
			HideTimer = HideTime;
		}
	}
	
} // Solvenex
