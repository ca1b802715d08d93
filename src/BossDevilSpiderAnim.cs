/*
 * Overrides the boss's hit reaction so that hits during the skill, attack1 or attack2 states are
 * ignored and those attacks are not interrupted. Other hits alternate between beAttackedA and
 * beAttackedB by the parity of times.
 */
using UnityEngine;


namespace Solvenex{
	//怪物动画
    public class BossDevilSpiderAnim : MonsterAnim{
        public override void beAttackedA(int times)
        {
            UpdateCurrentStateInfo();
            if(cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skill") || cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack1") || cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack2")){
                return;
            }
            if(times % 2 == 0){
                animator.CrossFade("beAttackedA", 0.1f);
            }else{
                animator.CrossFade("beAttackedB", 0.1f);
            }
        }
    }
}
