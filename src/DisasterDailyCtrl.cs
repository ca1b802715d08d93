/*
 * Spawns thunderstorm or rockfall hazards during a daily task. Only the master client runs the
 * timer: after a random wait it starts BornTimer, which picks positions and sends RpcBornDisaster
 * to all clients. Each client then instantiates the chosen prefab locally. ResetDisasterPrefab
 * chooses that prefab from the active daily tasks and the stage level, and the object survives
 * scene loads.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
	[RequireComponent(typeof(PhotonView))]
	public class DisasterDailyCtrl : Photon.MonoBehaviour
	{
		float born_interval_timer;
		public float born_interval_max = 15;
		public float born_interval_min = 5;
		public int born_min_count = 3;
		public int born_max_count = 5;
		public float per_born_interval = 2;

		public GameObject thunderstorm_prefab;
		public GameObject rockfall_prefab;
		GameObject select_prefab;
		public int disaster_damage = 20;
		DDSystem ddsystem;

		void Start()
		{
			ddsystem = GameObject.Find("system").GetComponent<DDSystem>();

			// The first wait is a float between the min and max, and both ends are possible.
			born_interval_timer = Random.Range(born_interval_min, born_interval_max);
			ResetDisasterPrefab();
			
			DontDestroyOnLoad(this);
		}

		public void ResetDisasterPrefab()
		{
			// When both tasks are active on level_3, rockfall wins. With only one task active,
			// that task's prefab is used, and with neither, select_prefab keeps its earlier value.
			if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Thunderstorm) &&
				DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Rockfalll) &&
				ddsystem.stageCtrl.level == StageLevel.level_3)
			{
				select_prefab = rockfall_prefab;
				// Each call that picks rockfall lowers both counts by one more, so the default 3
				// and 5 become 2 and 4.
				born_min_count--;
				born_max_count--;
			}
			else
			{
				if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Thunderstorm))
				{
					select_prefab = thunderstorm_prefab;

				}
				else if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Rockfalll))
				{
					select_prefab = rockfall_prefab;
					born_min_count--;
					born_max_count--;
				}
			}
					
		}

		void Update()
		{
			if (!PhotonNetwork.isMasterClient) return;
			if (!ddsystem.IsPlayingGame) return;
			// The countdown pauses while the stage is changing, input is off the hero layer or the
			// local player is talking. It then resumes from where it stopped.
			if (ddsystem.stageCtrl.IsStageChanging) return;
			if (ddsystem.inputCtrl.inputLayer != DDInput.InputLayer.Hero) return;

			if (ddsystem.isHerosDie())
			{
				PhotonNetwork.Destroy(transform.GetComponent<PhotonView>());//收走灾难所有物
			}

			Hero player = ddsystem.GetLocalPlayer();

			if (player.m_isTalking) return;

			if (born_interval_timer > 0)
			{
				born_interval_timer -= Time.deltaTime;
				return;
			}
			else
			{
				born_interval_timer = Random.Range(born_interval_min, born_interval_max);
				// The integer Range excludes its max, so counts of 3 and 5 give 3 or 4 spawns, and
				// 2 and 4 give 2 or 3.
				StartCoroutine(BornTimer(Random.Range(born_min_count, born_max_count)));
			}
		}

		IEnumerator BornTimer(int born_count)
		{
			int count = born_count;
			// Spawns are spaced by per_born_interval, and the loop ends early once the photonView
			// is gone, as after the destroy in Update.
			while (count > 0)
			{
				count--;
				if (photonView == null)
					break;
				Vector2 vet2 = GetPosition();
				photonView.RPC("RpcBornDisaster", PhotonTargets.All, new object[] { vet2 });
				yield return new WaitForSeconds(per_born_interval);
			}
		}


		Vector2 GetPosition()
		{
			// A roll below 20 covers 20 of 100 values and puts the spot within 1 unit horizontally
			// and 0.5 vertically of a random living hero. A null or dead pick falls through to the
			// area roll.
			if (Random.Range(0, 100) < 20) //20% 在玩家身上
			{
				Hero hero = ddsystem.heros[Random.Range(0, ddsystem.heros.Count)];
				if (hero != null && hero.IsAlive)
				{
					Vector2 pos = new Vector2(Random.Range(hero.transform.position.x - 1, hero.transform.position.x + 1), Random.Range(hero.transform.position.y - 0.5f, hero.transform.position.y + 0.5f));
					return pos;
				}
				//当作随机在场景
			}

			// The box starts inverted so the first hero sets both corners. It then grows to hold
			// all heroes' local positions and is widened by 5 horizontally and 2 vertically; for
			// example, heroes at x 2 and 6 give x from -3 to 11.
			Vector2 min = new Vector2(1000, 1000);
			Vector2 max = new Vector2(-1000, -1000);
			foreach (Hero item in ddsystem.heros)
			{
				Transform t = item.transform;
				if (t.localPosition.x < min.x)
					min.x = t.localPosition.x;
				if (t.localPosition.y < min.y)
					min.y = t.localPosition.y;

				if (t.localPosition.x > max.x)
					max.x = t.localPosition.x;
				if (t.localPosition.y > max.y)
					max.y = t.localPosition.y;
			}
			Vector2 pos2 = new Vector2(Random.Range(min.x - 5, max.x + 5), Random.Range(min.y - 2f, max.y + 2f));
			return pos2;

		}

		[PunRPC]
		public void RpcBornDisaster(Vector2 pos)
		{
			// Runs on every client. The damage value is written onto the noumenon/damageObject
			// child, and a prefab carrying a HugeAxeTrap is triggered at once.
			GameObject disaster = Instantiate(select_prefab) as GameObject;
			disaster.transform.position = pos;
			disaster.transform.parent = ddsystem.stageCtrl.cur_stage.temp_objs_layer;
			disaster.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>().damage = disaster_damage;
			if (disaster.GetComponent<HugeAxeTrap>())
			{
				disaster.GetComponent<HugeAxeTrap>().triggerTrap();
			}
		}
	}
}
