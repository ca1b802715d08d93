/*
 * Fills one tutorial row with a keyboard key icon and its label, a joystick icon and an action
 * caption, scaling both icons to an 80-unit limit through UIMgr.SpriteScale.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Solvenex
{
	public class TutorUI : MonoBehaviour {

		public Image keyboard_image;
		TextMeshProUGUI keyboard_text;

		public Image joystick_image;
		TextMeshProUGUI action_text;

		int iconMaxSize = 80;

		public void SetTutor(KeyBoardInfo kb_btn, Sprite js_btn, string action_str)
		{			
			keyboard_text = transform.Find ("keyboard_buttom/keyboard_text").GetComponent<TextMeshProUGUI> ();
			action_text = transform.Find ("do_text").GetComponent<TextMeshProUGUI> ();

			keyboard_image.sprite = kb_btn.sprite;
			keyboard_text.text = kb_btn.name;

			joystick_image.sprite = js_btn;

			UIMgr.SpriteScale (keyboard_image, kb_btn.sprite, iconMaxSize);
			UIMgr.SpriteScale (joystick_image, js_btn, iconMaxSize);
			action_text.text = action_str;		
		}
	}
}
