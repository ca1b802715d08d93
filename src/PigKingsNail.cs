/*
 * On the master client only, watches the owner's Animator for the fellDown state, then waits for
 * the owner's body to come back near ground level before broadcasting an RPC. The RPC makes every
 * client spawn the same missile in the owner's facing direction. A two-second timer keeps one fall
 * from firing again, and only the owner's client reports the passive-item trigger.
 */
using UnityEngine;
using System.Collections;

namespace Solvenex{
	public class PigKingsNail : PropTreasure {
		public GameObject missile_prefab;
		public int damage;
		float trigger_timer=0;

		void Update(){
			if(!PhotonNetwork.isMasterClient)
				return;
			if(!props.isPickup || props.owner==null)		//还没被拾取
				return;
			if(trigger_timer > 0){
				trigger_timer -= Time.deltaTime;
				return;
			}

			// Compares full-path hashes, so the state must be named exactly "Base Layer.fellDown"
			// on layer 0.
			if(props.owner.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash==Animator.StringToHash("Base Layer.fellDown")){
				trigger_timer = 2f;
				StartCoroutine(MissileRevengeProcess());	//执行导弹逻辑
			}
		}

		protected override void PickUp (){
			base.PickUp ();
		}

		IEnumerator MissileRevengeProcess(){
			yield return new WaitForSeconds(0.1f);

			float temp=0f;
			// temp adds each frame's deltaTime, so the check gives up after about one second; if
			// the body stays above BodyHeight+0.15 that long, no missile is sent.
			while(temp<1f){
				float height = props.owner.transform.Find("noumenon").localPosition.y;
				if(height <= props.owner.BodyHeight+0.15f){
					ddSystem.CallRpcByViewID(PhotonTargets.All,OnEventMissile,photonView.viewID);		//所有人同时执行效果
					break;
				}else{
					temp+=Time.deltaTime;
				}
				yield return new WaitForEndOfFrame();
			}
		}

		protected void OnEventMissile(){
			StartCoroutine(QuakeAndRevengeProcess());
		}

		IEnumerator QuakeAndRevengeProcess(){
			MissileRevenge();
			yield return new WaitForEndOfFrame();
		}

		void MissileRevenge(){	
			GameObject missile = (GameObject)Instantiate(missile_prefab);
			missile.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			Vector3 missile_pos = props.owner.transform.position;
			missile_pos.x += props.owner.getDir()*0.3f;
			missile.transform.position = missile_pos;
			missile.GetComponent<Entity>().changeDir(props.owner.getDir());
			Anim_PigKingMissile nail_bullet = missile.GetComponent<Anim_PigKingMissile>();
			nail_bullet.speed = 10f;
			DamageInfo damage_info = missile.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			damage_info.damage = damage;
			damage_info.tag = "mDamage_collider";
			damage_info.attacker_team_type = props.owner.MyTeamType;

			if(props.owner.IsOwner){
				PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
			}
		}
	}
}
