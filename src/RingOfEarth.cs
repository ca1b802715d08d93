/*
 * On the master client only, watches for the owner's fellDown state and waits for the body to come
 * back near ground level. It then sends an RPC so every client plays the same sequence: a quake
 * wave at the owner, three frame waits, then a stone thrown in the owner's facing direction. Both
 * objects carry the damage and the owner's team. A two-second timer stops one fall from firing
 * again, and only the owner's client reports the passive trigger.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex{
	public class RingOfEarth : PropTreasure {
		public GameObject quakeWave_prefab;
		public GameObject stone_prefab;
		public int damage;
		float trigger_timer=0;

		protected override void PickUp (){
			base.PickUp ();
		}

		void Update(){
			if(!PhotonNetwork.isMasterClient)
				return;
			if(!props.isPickup || props.owner==null)		//还没被拾取
				return;
			if(trigger_timer > 0){
				trigger_timer -= Time.deltaTime;
				return;
			}

			if(props.owner.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash==Animator.StringToHash("Base Layer.fellDown")){
				trigger_timer = 2f;
				StartCoroutine(StoneRevengeProcess());	//执行石块逻辑
			}
		}

		IEnumerator StoneRevengeProcess(){
			yield return new WaitForSeconds(0.1f);

			float temp=0f;
			// Gives up after about one second of accumulated frame time if the body never drops to
			// BodyHeight+0.15.
			while(temp<1f){
				float height = props.owner.transform.Find("noumenon").localPosition.y;
				if(height <= props.owner.BodyHeight+0.15f){
					// The RPC is sent by method name, so the string must match
					// OnEventQaukeAndRevenge exactly, spelling included.
					photonView.RPC("OnEventQaukeAndRevenge",PhotonTargets.All);		//所有人同时执行效果
					break;
				}else{
					temp+=Time.deltaTime;
				}
				yield return new WaitForEndOfFrame();
			}
		}

		[PunRPC]
		protected void OnEventQaukeAndRevenge(){
			StartCoroutine(QuakeAndRevengeProcess());
		}

		IEnumerator QuakeAndRevengeProcess(){
			QuakeWave();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			StoneRevenge();
		}


		void QuakeWave(){
			GameObject quake = (GameObject)Instantiate (quakeWave_prefab);
			quake.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			quake.transform.position = props.owner.transform.position;
			// The prefab must contain noumenon/damageObject with a DamageInfo, or this lookup
			// fails.
			DamageInfo damage_info = quake.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			damage_info.damage = damage;
			damage_info.tag = "mDamage_collider";
			damage_info.attacker_team_type = props.owner.MyTeamType;
		}

		void StoneRevenge(){
			GameObject stone = (GameObject)Instantiate(stone_prefab);
			stone.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			Vector3 stone_pos = props.owner.transform.position;
			stone_pos.x += props.owner.getDir()*0.3f;
			stone.transform.position = stone_pos;

			stone.GetComponent<Entity>().changeDir(props.owner.getDir());
			Anim_Throwing_Bullet nail_bullet = stone.GetComponent<Anim_Throwing_Bullet>();
			nail_bullet.speed = 10f;
			nail_bullet.y_speed_factor = 0.3f;
			nail_bullet.init_height = 0.4f;

			DamageInfo damage_info = stone.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			damage_info.damage = damage;
			damage_info.tag = "mDamage_collider";
			damage_info.attacker_team_type = props.owner.MyTeamType;
			
			if(props.owner.IsOwner){
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
			}
		}
	}
}
