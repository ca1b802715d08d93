/*
 * Shows a timed prompt for a Discord join request and sends the player's answer back. Show fills
 * localized text with the requesting user's name, sets the accept and decline key hints from the
 * joystick or keyboard mapping, starts a countdown coroutine and subscribes to input
 * notifications. onNotify turns the PreItem key into Comfirm and the NextItem key into Cancle;
 * each replies through DiscordController and then hides the panel. When the countdown runs out it
 * calls Hide directly, so the panel closes without sending either reply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
namespace Solvenex
{
	public class DiscordTips : MonoBehaviour,Observer
	{
		TextMeshProUGUI tipsStr;
		TextMeshProUGUI yesStr;
		TextMeshProUGUI noStr;
		KeySpriteUI yesKeySpriteUI;
		KeySpriteUI noKeySpriteUI;

		void Awake()
		{
			tipsStr = transform.Find("tips_str").GetComponent<TextMeshProUGUI>();
			yesStr = transform.Find("yes_text/Text").GetComponent<TextMeshProUGUI>();
			noStr = transform.Find("no_text/Text").GetComponent<TextMeshProUGUI>();
			yesKeySpriteUI = transform.Find("yes_text/key_image").GetComponent<KeySpriteUI>();
			noKeySpriteUI = transform.Find("no_text/key_image").GetComponent<KeySpriteUI>();
		}

		public void Show(DiscordRpc.DiscordUser discordUser)
		{
			transform.gameObject.SetActive(true);
			// Hide parks the panel at (10000, 500), so Show must move it back into view as well as
			// activating it.
			transform.localPosition = new UnityEngine.Vector3(680, 380, 0);

			string tips_str = string.Format(UITextCtrl.Instance.discordJoinRequest_str[GameSettingMgr.singleton.language],discordUser.username);
			tipsStr.text = tips_str.ToString();
			yesStr.text = UITextCtrl.Instance.yes_str[GameSettingMgr.singleton.language];
			noStr.text = UITextCtrl.Instance.no_str[GameSettingMgr.singleton.language];
			DDSystem ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			if (GameSettingMgr.singleton.isUseJoystick)
			{
				yesKeySpriteUI.SetInfo(ddSystem.inputMapping.GetMenuJoystickInfo(InputController.KeyType.PreItem));
				noKeySpriteUI.SetInfo(ddSystem.inputMapping.GetMenuJoystickInfo(InputController.KeyType.NextItem));
			}
			else
			{
				yesKeySpriteUI.SetInfo(ddSystem.inputMapping.GetMenuKeyInfo(InputController.KeyType.PreItem));
				noKeySpriteUI.SetInfo(ddSystem.inputMapping.GetMenuKeyInfo(InputController.KeyType.NextItem));
			}
			// The enumerator is kept so that Hide can stop this exact coroutine, and Hide also
			// removes the observer added on the next line.
			TimeCountDownIEnumerator = TimeCountDown(tips_str);
			StartCoroutine(TimeCountDownIEnumerator);
			InputListeningSub.GetInstance().addObserver(this);
		}

		public void onNotify(ObEvent obEvent)
		{
			ObEventType eventType = obEvent.type;
			
			switch (eventType) {
			case ObEventType.ButtomWasPressed:
				InputListeningData data = (InputListeningData)obEvent.obj;
				if (data.input_key == InputController.KeyType.PreItem)
				{
					Comfirm();
				}
				else if (data.input_key == InputController.KeyType.NextItem)
				{
					Cancle();
				}
				break;
			default:
				break;
			}
		}
		
		public void ClearSelfFromSub()
		{
			InputListeningSub.GetInstance().removeObserver(this);
		}

		System.Collections.IEnumerator TimeCountDownIEnumerator;

		IEnumerator TimeCountDown(string tips_str)
		{
			int time = 10;
			// The post-decrement means the counter is tested and then reduced. Starting at 10, the
			// text shows 9, 8, … 0, one second apart, and Hide runs after the tenth wait.
			while (time-- > 0)
			{
				tipsStr.text = tips_str+ "( " + time + " s)";
				yield return new WaitForSeconds(1);
			}
			Hide();
		}

		void Hide()
		{
			InputListeningSub.GetInstance().removeObserver(this);
			StopCoroutine(TimeCountDownIEnumerator);
			transform.gameObject.SetActive(false);
			transform.localPosition = new Vector3(10000,500,0);
		}

		public void Comfirm()
		{
			DiscordController.Instance.RequestRespondYes();
			Hide();
		}

		public void Cancle()
		{
			DiscordController.Instance.RequestRespondNo();
			Hide();
		}
	}
}
