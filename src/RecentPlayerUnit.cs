/*
 * One row of a recent-players list. Show displays the index counted from one, the nickname and a
 * localized add-friend label, and keeps the unique id for the parent to read. Selecting the row
 * starts a looping pulse on the invite image. Mouse handlers pass the row index up to the parent
 * through SendMessage.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Solvenex
{
	public class RecentPlayerUnit : MonoBehaviour
	{
		public TextMeshProUGUI index_text;
		public TextMeshProUGUI name_text;
		public TextMeshProUGUI invite_text;
		public Image invite_img;
		int m_index;
		[System.NonSerialized]
		public string m_unique_id;
		IEnumerator ShowSelectedIEnumerator;
		public void Show(int index, string nick_name,string unique_id)
		{
			m_index = index;
			index_text.text = "#" + (index + 1);
			name_text.text = nick_name;
			m_unique_id = unique_id;
			invite_text.text = UITextCtrl.Instance.add_friend_str[GameSettingMgr.singleton.language];
		}

		public void ShowSelected()
		{
			// Stopping the previous pulse keeps only one animation running when the row is
			// selected again.
			if (ShowSelectedIEnumerator != null)
			{
				StopCoroutine(ShowSelectedIEnumerator);
			}
			ShowSelectedIEnumerator = ShowSelectedTimer();
			StartCoroutine(ShowSelectedIEnumerator);
		}

		IEnumerator ShowSelectedTimer()
		{
			float timer = 0 ;
			while (true)
			{
				timer+=Time.deltaTime;
				// The scale is 1 + |sin(πt)|·0.15, so it swings between 1 and 1.15 once per
				// second. For example, t = 0.5 gives 1.15.
				float scale = Mathf.Abs(Mathf.Sin(timer * Mathf.PI) * 0.15f) + 1;
				invite_img.transform.localScale = new Vector3(scale, scale, 1);
				yield return new WaitForEndOfFrame();
			}
		}

		public void HideSelected()
		{
			if (ShowSelectedIEnumerator != null)
			{
				StopCoroutine(ShowSelectedIEnumerator);
			}
			// The scale is reset because stopping the coroutine leaves the image at whatever size
			// the pulse had reached.
			invite_img.transform.localScale = Vector3.one;
		}

		public void MouseClick()
		{
			// The parent receives the row's index, not the unique id, and can read m_unique_id
			// itself.
			transform.parent.SendMessage("ItemBeClick", m_index);
		}

		public void MouseOver()
		{
			transform.parent.SendMessage("ItemBeSelected", m_index);
		}
	}
}
