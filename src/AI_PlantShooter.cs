/*
 * Keeps a stationary shooter turned toward its target. In range, it attacks and tells every
 * receiver under it to follow the target. Only heroes within 2 vertically are chosen as targets.
 */
using UnityEngine;

namespace Solvenex
{
	public class AI_PlantShooter : MonsterAI {

		public AI_PlantShooter(){}

		protected override void Start(){
			base.Start ();
			this.StartCoroutine (this.toOtherLayer(0.5f));
		}

		protected override void resetTarget () {
			base.resetTarget ();
			if (null == this.attack_target) {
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

			// It turns only when the target is more than 0.2 away on the side behind it and no
			// attack is playing, so it does not flip mid-shot.
			if(this.diff_x_abs > 0.2f && this.diff_x * this.monster.getDir() < 0f && !this.monsterAnim.isAttacking()){
				this.monster.moveHandler.needTurn = true;
			}
		}

		protected override void attack(){
			base.attack ();
			if (this.dist_2_target < this.monster.AttackDis && this.diff_y_abs < 0.8f && this.doAttack) {
				this.doAttack = false;
				this.monsterAnim.attack0 ();
				this.turnToTarget ();
				//here is extra damage rain
				Extra_DamageObject extra_damage = this.GetComponent<Extra_DamageObject> ();
				extra_damage.fly_height = 0.85f;
				// BroadcastMessage reaches these methods on components of this object and of all
				// its children.
				this.BroadcastMessage("MsgSetupIsFollowing", true);
				this.BroadcastMessage("MsgSetupAttackTarget", this.attack_target);
			}
		}

	}
}
