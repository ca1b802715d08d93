/*
 * Spawns the tank's bombs. bornFlyBomb builds a seed from the parent monster's sync seed plus a
 * running counter. OnEventBornFlyBomb then creates the bomb at the tank's damage object under the
 * stage's temporary layer and gives it the boss's bomb damage. Start must run first, because it
 * looks up the system, the damage object and the parent's PhotonView.
 */
using UnityEngine;
using System;
using MiniJSON;
using LitJson;
using Spine;
using Newtonsoft.Json;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	public class GoblinKing_TankFire : MonoBehaviour 
	{
		public GoblinKing_AI king_ai;
		public GameObject bomb_prefab;
		private DDSystem ddSystem;
		private Transform damageObject;
		private PhotonView pun_ent;
		void Start () 
		{
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			damageObject = transform.Find("noumenon/damageObject");

			pun_ent = transform.parent.GetComponent<PhotonView>();
		}

		private int counter;

		[DoNotRenameAttribute]
		private void bornFlyBomb()
		{
			EntityStatePun eData = pun_ent.GetComponent<Monster>().entity_state;	
			// Calls in a row pass sync_seed, sync_seed+1 and so on; with a sync seed of 40 the
			// bombs get 40, 41, 42.
			OnEventBornFlyBomb(eData.sync_seed + counter);
			counter++;
		}

		private void OnEventBornFlyBomb(int seed)
		{
			GameObject attack_obj = (GameObject)Instantiate(bomb_prefab);
			attack_obj.name = attack_obj.name.Replace("(Clone)", string.Empty);
			
			FlyingObj fo = attack_obj.GetComponent<FlyingObj>();
			fo.seed = seed;
			
			attack_obj.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;		
			attack_obj.transform.position = damageObject.position;
			
			DamageInfo di = attack_obj.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			di.damage = king_ai.tank_bomb_damage;
			di.hard_value = 1000;
		}
	}
}
