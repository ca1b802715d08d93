/*
 * Sets an equipment item's helmet sprite only inside a configured date window, checked once after
 * a short delay at start. The coroutine waits the configured number of frames, and also waits
 * until the DDSystem photon view is active when that system exists. It then compares today's month
 * and day, optionally by the lunar calendar, against the window. If the date fits, hat_sprite and
 * hairCut_sprite go onto the sibling Equipment and hat_obj shows hat_sprite. When the random list
 * is filled, a seeded 50% roll may swap in a list entry.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
namespace Solvenex
{
	public class EquipmentHelmetShowWithData : MonoBehaviour
	{
		#region public
		public Sprite hat_sprite;
		public List<Sprite> hat_sprite_list_random;
		public Sprite hairCut_sprite;
		public GameObject hat_obj;
		public int delayCheckFrame = 1;
		public bool isUseLunarCalendar;
		public int start_month = 12;
		public int start_day = 22;
		public int end_month = 12;
		public int end_day = 30;
		#endregion

		private DDSystem ddSystem;
		public void Start()
		{
			GameObject system_obj = GameObject.Find("system");
			if (system_obj!=null)
			{
				ddSystem = system_obj.GetComponent<DDSystem>();
			}
			

			
			if(hat_sprite_list_random !=null && hat_sprite_list_random.Count > 0)
            {
				StartCoroutine(DelayCheck(true));
			}
			else
			{
				StartCoroutine(DelayCheck(false));
			}
		}

		IEnumerator DelayCheck(bool isRandom)
		{
			// The loop decrements the counter field itself, so it is used up afterwards; a value
			// of 0 or less skips all waiting.
			while (delayCheckFrame-- > 0)
			{
				yield return new WaitForEndOfFrame();

				//如果数据没有初始化就看不到有装备的
				while (ddSystem != null && !ddSystem.photonView.isActived)
                {
					yield return new WaitForSeconds(0.1f);
				}
			}
			int day = System.DateTime.Now.Day;
			int month = System.DateTime.Now.Month;
			int shengxiao = 0;

			bool isCanShow = true;
            
            if (isUseLunarCalendar)
            {
				LunarDate liri = new LunarDate(System.DateTime.Now);
				day = liri.Day;
				month = liri.Month;
				shengxiao = liri.AnimalIndex;
			}

			// A start month later than the end month wraps over the year end. With 12/22 to 1/5,
			// months 2 to 11 are excluded, and the day checks below then cut out 12/1–12/21 and
			// 1/6 onward. The default 12/22 to 12/30 is a plain range within December.
			if (start_month > end_month)
			{
				if(month > end_month && month < start_month)
                {
					isCanShow = false;
                }
			}
			else if(month < start_month || month > end_month)
            {
				isCanShow = false;
            }

			if(month == start_month && day < start_day)
            {
				isCanShow = false;
			}

			if (month == end_month && day > end_day)
			{
				isCanShow = false;
			}


			if (isCanShow)
            {
				Equipment equip = GetComponent<Equipment>();
				equip.helmet_sprite = hat_sprite;
				hat_obj.GetComponent<SpriteRenderer>().sprite = hat_sprite;
				equip.haircut_sprite = hairCut_sprite;


				if (isRandom && ddSystem!=null)
                {
					//增加保存旧Unity.UnityEngine.Random.Rando的seed，创建新的seed
					Random.State oldState = Random.state;
					// Seeding from the scene's sync seed makes the 50% choice repeat for the same
					// seed; the previous random state is put back afterwards.
					Random.InitState(ddSystem.GetSyncSeed(SceneManager.GetActiveScene().name));

					int index = Random.Range(0, 100);
                    if (index<50)
                    {
						// Without the lunar calendar shengxiao stays 0, so the first list entry is
						// used.
						equip.helmet_sprite = hat_sprite_list_random[shengxiao];
						hat_obj.GetComponent<SpriteRenderer>().sprite = hat_sprite_list_random[shengxiao];
					}

					//还原unity.UnityEngine.Random.Random的seed
					Random.state = oldState;
				}


			}
		}

	}
}
