/*
 * Keeps a target the same way as the other melee AIs, and plays attack0 whenever an attack is
 * allowed within distance 5.
 */
using UnityEngine;

namespace Solvenex {
public class AI_SoulResidues : MonsterAI {

	protected override void resetTarget ()
	{
		base.resetTarget ();
		//近战怪 发现目标 就攻击
		if (null == attack_target) {
			attack_target = MyAI.getNearestTransform (hero_layer.transform,this.transform,7);

		}
		else {
			Transform new_target = MyAI.getRandomTransformDiscovered (this.hero_layer.transform, this.transform, 5);
			if(new_target != null){
				this.attack_target = new_target;
			}
		}
	}
	
	protected override void attack ()
	{
		base.attack ();
		if (this.doAttack && this.dist_2_target < 5) {
			this.doAttack = false;
			this.monsterAnim.attack0();
		}
		// While attack0 is playing, attack_timer is held at 0 on every call.
		if (this.monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash ("Base Layer.attack0")) {
			this.attack_timer = 0;
		}
	}
}

}
