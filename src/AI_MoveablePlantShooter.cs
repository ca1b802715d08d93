/*
 * Runs a plant shooter that stays rooted in the other layer, turning to face its target and firing
 * a following projectile. When a hero comes close on the master client, an RPC to all clients
 * turns it into a roaming monster with a new animator. After that it circles the target and breaks
 * off when blocked.
 */
using UnityEngine;

namespace Solvenex
{
	public class AI_MoveablePlantShooter : MonsterAI {

		//lose root state
		bool isMoveable = false;
		bool needMove = false;
		public AnimatorOverrideController animCtrl;

		public AI_MoveablePlantShooter(){}

		protected override void Start(){
			base.Start ();
			this.monster.CanNotMove ();
		}

		protected override void Update(){
			base.Update ();

			// While rooted, this runs on every client each frame and keeps the plant in the other
			// layer.
			if (!this.isMoveable) {
				transform.parent = this.ddSystem.stageCtrl.cur_stage.other_layer;
			}

			if (!PhotonNetwork.isMasterClient) {
				return;
			}

			if (!this.photonView.isActived) {
				return;
			}
			if (this.isMoveable) {
				return;
			}
			// The trigger box is within 4.5 horizontally and 2 vertically of the target. A hit
			// sets the same flag through CreatureBeAttacked.
			if (this.diff_x_abs < 4.5f && this.diff_y_abs < 2f) {
				this.needMove = true;
			}
			// The switch happens only from idle. The call repeats on every frame these conditions
			// hold, because only RpcSwitchToMoveable sets isMoveable.
			if (this.needMove && this.monsterAnim.IsIdle()) {
				DDSystem.FuncRpcVoid method = new DDSystem.FuncRpcVoid(RpcSwitchToMoveable);
				ddSystem.CallRpcByViewID(PhotonTargets.All, method, this.photonView.viewID);
			}

		}

		protected override void resetTarget () {
			base.resetTarget ();
			if (null == this.attack_target) {
				// Only heroes within 2 vertically count. The range is 8.5 to acquire a target and
				// 15 to swap, and the old target is kept if none qualifies.
				this.attack_target = MyAI.getNearesTransformLimitY (this.hero_layer.transform, this.transform, 8.5f, 2f);
			} else {
				Transform new_target = MyAI.getNearesTransformLimitY (this.hero_layer.transform, this.transform, 15f, 2f);
				if (null != new_target) {
					this.attack_target = new_target;
				}
			}
		}

		protected override void discoverTarget () {
			base.discoverTarget();
			this.reset_target_time = 0.1f; 
		}

		protected override void move(){
			base.move ();

			if (this.isMoveable) {
				if (this.m_moveType == MonsterMoveType.None) {
					if (UnityEngine.Random.Range (0, 10) < 2) {
						this.beginRest (UnityEngine.Random.Range (0.5f, 1.5f));
					} else {
						// Eight choices in ten circle the target; the rest are short rests.
						this.beginMoveAroundTargetThreeWay(4f, 6f, 9f);
					}
				}
				if (this.monster.moveHandler.isBlock ()) {
					this.beginBlockMove (1f);
				}
			} else {
				if(this.diff_x_abs > 0.2f && this.diff_x * this.monster.getDir() < 0f && !this.monsterAnim.isAttacking()){
					this.monster.moveHandler.needTurn = true;
				}
			}
			
		}

		protected override void attack(){
			base.attack ();
			if (this.dist_2_target < this.monster.AttackDis && this.diff_y_abs < 0.8f && this.doAttack) {
				this.doAttack = false;
				this.monsterAnim.attack0 ();
				this.turnToTarget ();
				Extra_DamageObject extra_dmg = this.GetComponent<Extra_DamageObject> ();
				extra_dmg.fly_height = 0.85f;
				extra_dmg.MsgSetupIsFollowing (true);
				extra_dmg.MsgSetupAttackTarget (this.attack_target);
			}
		}

		/// <summary>
		/// Runs on every client. It moves the plant into the monster layer, turns on all children,
		/// swaps in animCtrl, plays discover and lets the monster move. The shadow tag changes to
		/// monster_shadow.
		/// </summary>
		void RpcSwitchToMoveable(){
			this.isMoveable = true;
			transform.parent = this.ddSystem.stageCtrl.cur_stage.monster_layer;
			for (int i = 0; i < transform.childCount; ++i) {
				Transform child = transform.GetChild (i);
				child.gameObject.SetActive (true);
			}
			monsterAnim.animator.runtimeAnimatorController = animCtrl;
			this.monsterAnim.discover();
			monster.CanMove ();
			this.monster.ShadowTransform.tag = "monster_shadow";
		}

		void CreatureBeAttacked(int dir){
			this.needMove = true;
		}

	}
}
