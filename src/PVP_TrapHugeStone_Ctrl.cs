/*
 * Drops huge stones on a PVP stage in waves, scheduled only by the master client once the mode has
 * started. Update counts down a wave timer, and each wave starts a coroutine that sends one RPC
 * per stone: either to a random point in the range_lb–range_rt rectangle or next to a random hero.
 * Every client then instantiates the stone itself. After each wave the stone counts and damage
 * grow, and the new damage is pushed to the other clients so their stones match.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex
{
	[RequireComponent (typeof(PhotonView))]
	public class PVP_TrapHugeStone_Ctrl : Photon.MonoBehaviour
	{
		public GameObject huge_stone_prefab;
		public int stone_damage = 50;
		public Vector2 range_lb;
		public Vector2 range_rt;

		public float born_first = 60.0f;

		public float born_interval = 15.0f;
		/// <summary>
		/// Current wave spacing; starts at born_interval and is lowered in Update.
		/// </summary>
		float born_huge_stone_interval = 0.0f;
		float born_huge_stone_timer = 0.0f;

		public int born_min_count = 2;
		public int born_max_count = 5;

		public float per_born_interval = 1.0f;

		private const float uplevel_duration = 30f;

		PVPMode pvpmode;
		DDSystem ddSystem;

		void Start () 
		{
			born_huge_stone_timer = born_first;
			born_huge_stone_interval = born_interval;

			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
		}
		
		// Update is called once per frame
		void Update () 
		{
			// Other clients only react to the RPCs this object sends.
			if( !PhotonNetwork.isMasterClient)
				return;
			
			if(null == pvpmode && null != ddSystem.pvpMgr.pvpMode)
			{
				pvpmode = ddSystem.pvpMgr.pvpMode;
			}
			
			if(null == pvpmode || false == pvpmode.IsStartMode)
				return;
			
			if(this.transform.localPosition.x > 50f)
				return;

			// With born_interval 15 this drops 7.5 per 30 seconds, so the spacing falls from 15 to
			// about 7.5 and then stays there.
			if(born_huge_stone_interval > born_interval * 0.5f)
			{
				born_huge_stone_interval -= Time.deltaTime * ( born_interval * 0.5f ) / uplevel_duration;
			}

			if(born_huge_stone_timer > 0)
			{
				born_huge_stone_timer -= Time.deltaTime;
				return;
			}

			// Next wave comes after 90–100% of the current spacing.
			born_huge_stone_timer = Random.Range(born_huge_stone_interval*0.9f, born_huge_stone_interval*1f);

			// The integer Random.Range excludes its upper bound, so the defaults give 2 to 4
			// stones.
			StartCoroutine( BornTimer(Random.Range(born_min_count, born_max_count)) );

			born_min_count ++;
			born_max_count += 2;
			stone_damage += 10;
			// The master already holds the new value, so only Others need it.
			photonView.RPC("RpcSetStoneDamage", PhotonTargets.Others, stone_damage);
		}

		[PunRPC]
		private void RpcSetStoneDamage(int damage)
		{
			stone_damage = damage;
		}

		IEnumerator BornTimer(int born_count)
		{
			int count = born_count;
			while(count > 0)
			{
				count--;

				if(null == photonView)
					break;

				// Roughly half the stones fall at a uniform random point and half near a hero.
				if(Random.Range(0,100) < 50)
				{
					photonView.RPC("RpcBornHugeStone", PhotonTargets.All, 
					               new Vector2(Random.Range(range_lb.x,range_rt.x),
					            Random.Range(range_lb.y,range_rt.y)) );
				}
				else
				{
					Hero randomTarget = ddSystem.heros[ Random.Range(0,ddSystem.heros.Count)];
					if(null != randomTarget && randomTarget.IsAlive)
					{
						Vector2 attack_pos = new Vector2(Random.Range(randomTarget.transform.position.x - 1f,randomTarget.transform.position.x + 1f),
						                                 Random.Range(randomTarget.transform.position.y - 0.5f,randomTarget.transform.position.y + 0.5f));

						// Keeps a stone aimed near a hero inside the spawn rectangle.
						if(attack_pos.x < range_lb.x)
							attack_pos.x = range_lb.x;
						else if(attack_pos.x > range_rt.x)
							attack_pos.x = range_rt.x;

						if(attack_pos.y < range_lb.y)
							attack_pos.y = range_lb.y;
						else if(attack_pos.y > range_rt.y)
							attack_pos.y = range_rt.y;

						photonView.RPC("RpcBornHugeStone", PhotonTargets.All, attack_pos );
					}
					else
					{
						photonView.RPC("RpcBornHugeStone", PhotonTargets.All, 
						               new Vector2(Random.Range(range_lb.x,range_rt.x),
						            Random.Range(range_lb.y,range_rt.y)) );
					}
				}

				yield return new WaitForSeconds(per_born_interval);
			}
		}

		[PunRPC]
		private void RpcBornHugeStone(Vector2 pos)
		{
			GameObject obj = GameObject.Instantiate(huge_stone_prefab) as GameObject;

			obj.transform.position = pos;

			obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;

			// Each client uses its own stone_damage, which RpcSetStoneDamage keeps in sync.
			obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>().damage = stone_damage;

			if(obj.GetComponent<HugeAxeTrap>())
			{
				obj.GetComponent<HugeAxeTrap>().triggerTrap();
			}
		}
	}
}
