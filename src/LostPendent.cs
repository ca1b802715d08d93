/*
 * Summons a monster that guards a chest. On Use the master client spawns a chest parked at (1000,
 * 1000) and draws a seed. Every client places a summon effect at a seeded offset from the owner,
 * and the master spawns the monster there. The master's Update then waits for that monster to die
 * and drops the chest where it fell.
 */
using UnityEngine;
using System.Collections;


namespace Solvenex
{
	/// <summary>
	/// 挂件.
	/// </summary>
	public class LostPendent : PropActive 
	{
		public GameObject monster_prefab;
		public GameObject chest_prefab;
		
		Monster monster;
		GameObject chest_obj;
		/// <summary>
		/// Lets Update start the drop coroutine just once.
		/// </summary>
		bool isBornChest = false;
		
		int sync_seed = -1;

		public override void Start()
		{
			base.Start();
		}

		void Update()
		{
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}

			if (null != monster && !monster.IsAlive && !isBornChest)
			{
				isBornChest = true;
				StartCoroutine(CheatDropDelay(monster.transform.localPosition));
			}
		}

		IEnumerator CheatDropDelay(Vector3 chest_pos)
		{
			yield return new WaitForSeconds(0.8f);
			chest_obj.GetComponent<Chest>().RpcFallToGround(chest_pos);

			props.DestorySelf();

		}
		
		public override void Use()
		{
			base.Use();
			BornChest();
			// Saving and restoring Random.state keeps the seeded draws out of the shared random
			// sequence. Range(-2, 3) and Range(-1, 2) are integer draws, giving x offsets of -2 to
			// 2 and y offsets of -1 to 1.
			Random.State origin_state = Random.state;
			Random.InitState(sync_seed);
			Vector3 pos = props.owner.transform.localPosition;
			pos.x += Random.Range(-2, 3);
			pos.y += Random.Range(-1, 2);

			GameObject summon_obj = ddSystem.effectsMgr.getEffectByName("summon_effect");
			summon_obj.transform.localPosition = pos;
			//生成怪物
			if (PhotonNetwork.isMasterClient)
			{
				GameObject monster_item = PhotonNetwork.Instantiate(monster_prefab.name, pos, Quaternion.identity, 0);
				monster = monster_item.GetComponent<Monster>();
				monster_item.transform.parent = ddSystem.stageCtrl.cur_stage.monster_layer;
				monster_item.transform.position = pos;
			}
			
			Random.state = origin_state;


			
		}

		private void BornChest()
		{
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			GameObject chestObj = PhotonNetwork.Instantiate(chest_prefab.name, new Vector3(1000f, 1000f), Quaternion.identity, 0);
			chestObj.transform.position = new Vector3(1000f, 1000f);

			sync_seed = Random.Range(-2147483647, 2147483646);
			chest_obj = chestObj.gameObject;
		}



	
	}
}
