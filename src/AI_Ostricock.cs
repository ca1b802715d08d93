/*
 * Runs a monster that keeps repositioning to points around its target. When the target is ahead of
 * it and in range, it attacks with three forward hops timed by the attack animation's progress.
 */
using UnityEngine;

namespace Solvenex
{
	public class AI_Ostricock : MonsterAI {

		float move_ai_timer = 0f;
		Vector3 to_pos;

		public AI_Ostricock(){}

		protected override void Start () {
			base.Start ();
			this.attack_rate = 2f;
		}

		protected override void resetTarget () {
			base.resetTarget ();
			if (this.attack_target == null) {
				this.attack_target = MyAI.getNearesTransformLimitY (this.hero_layer.transform, this.transform, 10f, 3f);
			} else {
				this.attack_target = MyAI.getNearestTransform (this.hero_layer.transform, this.transform, 12f);
			}
		}

		protected override void move () {
			base.move();

			// A new point around the target, at radius 5, is picked every 3 seconds. It is picked
			// at once when the point is reached within 0.3 or lies more than 7 from the target.
			this.move_ai_timer -= Time.deltaTime;

			if (this.move_ai_timer < 0f) {
				this.move_ai_timer = 3f;
				this.to_pos = MyAI.getAroundForTarget (this.attack_target, this.transform, 5f, 0.1f);
			}

			if(MyMath.Distance(this.to_pos, this.transform.localPosition) < 0.3f) {
				this.move_ai_timer = 0f;
			}
			
			if(MyMath.Distance(this.to_pos, this.attack_target.localPosition) > 7f) {
				this.move_ai_timer = 0f;
			}

			bool isRun = this.monsterAnim.move ();
			if(isRun) {
				Vector3 dir = Vector3.zero;
				dir = this.to_pos - this.transform.localPosition;
				dir = dir.normalized * this.monster.MoveSpeed;

				this.monster.moveHandler.offset_x = dir.x;
				this.monster.moveHandler.offset_y = dir.y;

				if (dir.x * this.monster.getDir() < 0) {
					this.monster.moveHandler.needTurn = true;
				}
			}
		}

		protected override void attack () {
			base.attack ();

			// It attacks only when the target lies on the side the monster faces.
			if (this.dist_2_target < this.monster.AttackDis && this.diff_x * this.monster.getDir () > 0f && this.doAttack) {
				this.doAttack = false;
				this.monsterAnim.attack0 ();
			}

			if (this.monsterAnim.isAttacking ()) {
				AnimatorStateInfo stateInfo = this.monsterAnim.animator.GetCurrentAnimatorStateInfo (0);
				float normalize = stateInfo.normalizedTime;
				float tagTime = 0f;
				// There are three hop windows in normalized time, each mapped to 0–1. At 0.4 the
				// second window gives (0.4 − 0.3) / 0.2 = 0.5. Outside the windows, tagTime stays
				// 0.
				if (normalize > 0.05f && normalize < 0.25f) {
					tagTime = (normalize - 0.05f) / 0.2f;
				} else if (normalize > 0.3f && normalize < 0.5f) {
					tagTime = (normalize - 0.3f) / 0.2f;
				} else if (normalize > 0.55f && normalize < 0.77f) {
					tagTime = (normalize - 0.55f) / 0.22f;
				}

				int dir = this.monster.getDir ();
				Vector3 dash = MyAI.dashX_sin_0_pi (dir, 5f, tagTime);
				this.monster.moveHandler.offset_x = dash.x;
				this.monster.moveHandler.offset_y = dash.y;
			}

		}

	}
}
