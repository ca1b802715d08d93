/*
 * Rolls once per stage object, with a chance set by possible, to spawn a blind cover. If one
 * spawns, it ends after every monster of the current stage is killed. The roll is seeded from
 * DDSystem.GetSyncSeed, keyed by scene and object name, so the same key gives the same outcome.
 * Unity's random state is restored afterwards so other draws are not disturbed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Solvenex
{
	public class DarknessFall : MonoBehaviour
	{
		//关卡有几率出现黑幕，怪物全部被消灭后结束
		public int possible = 100;
		public GameObject blind_cover_prefab;

		BlindCoverCtrl blind_cover;

		DDSystem ddSystem;
		bool isOver;
		void Start()
		{
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			int random_seed = ddSystem.GetSyncSeed(SceneManager.GetActiveScene().name + "." + transform.name);
			UnityEngine.Random.State last = UnityEngine.Random.state;
			UnityEngine.Random.InitState(random_seed);

			// Range(0,100) yields 0 to 99, so possible 30 passes on 31 of 100 values, and 100
			// always passes.
			if (UnityEngine.Random.Range(0, 100) <= possible)
			{
				blind_cover = Instantiate(blind_cover_prefab).GetComponent<BlindCoverCtrl>();
				blind_cover.owner = ddSystem.GetLocalPlayer().transform;

				// Only the first four heroes get slots; any others are ignored.
				for (int i = 0; i < ddSystem.heros.Count; i++)
				{
					if (i == 0)
						blind_cover.f_player = ddSystem.heros[i].transform;
					else if (i == 1)
						blind_cover.s_player = ddSystem.heros[i].transform;
					else if (i == 2)
						blind_cover._3_player = ddSystem.heros[i].transform;
					else if (i == 3)
						blind_cover._4_player = ddSystem.heros[i].transform;
				}

				
			}
			else
			{
				// Marks the object done so Update never touches blind_cover, which stays null on
				// this path.
				isOver = true;
			}
			UnityEngine.Random.state = last;
		}


		void Update()
		{
			if (isOver) return;
			if (ddSystem.stageCtrl.cur_stage.isAllMonserKill)
			{
				isOver = true;
				StartCoroutine(BlindOverProcess());
			}
				
		}

		IEnumerator BlindOverProcess()
		{
			yield return new WaitForSeconds(0.5f);
			blind_cover.ToOver();
		}
	}
}
