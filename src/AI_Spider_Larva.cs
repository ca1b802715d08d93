/*
 * Larva spider that always chases. It picks the nearest hero within 8 at first, then re-takes the
 * nearest within 18 on every reset. It moves with a three-way approach and rests on 1 roll in 10.
 */
using UnityEngine;

namespace Solvenex {
public class AI_Spider_Larva : AI_Spider
{

	
	protected override void Start ()
	{
		base.Start ();
	}
	
	protected override void resetTarget ()
	{
		base.resetTarget ();
		//近战怪 发现目标 就攻击
		if (null == attack_target) {
			attack_target = MyAI.getNearestTransform (hero_layer.transform,this.transform,8);
		}
		else {
			// Assigns the result directly, so attack_target becomes null if no hero is within 18.
			this.attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 18);
		}
	}
	
	protected override void move ()
	{
		base.move ();
		if (MonsterMoveType.None == this.m_moveType) {
			// A roll of 0 rests 0.2–1.5; any other roll approaches the target.
			int rand = UnityEngine.Random.Range (0, 10);
			if (rand == 0) {
				beginRest (UnityEngine.Random.Range (0.2f, 1.5f));
			}
			else {
				this.beginMoveToTargetThreeWay (4f, 2.5f);
			}
		}
		if(monster.moveHandler.isBlock()){
			this.beginBlockMove(2f);
		}
	}
	
	protected override void attack ()
	{
		base.attack ();
		if (this.doAttack && this.dist_2_target < this.monster.AttackDis && this.diff_y_abs < 0.2f &&
		    this.monsterAnim.isCanAtk()) {
			this.doAttack = false;
			this.monsterAnim.attack0();
			// A negative product of diff_x and facing means the target is behind, so a turn is
			// requested instead of calling turnToTarget.
			if(this.diff_x * monster.getDir() < 0){
				monster.moveHandler.needTurn = true;
			}
			if(UnityEngine.Random.Range(0, 10) < 4){
				this.beginRest(UnityEngine.Random.Range(0.2f, 1));
			}
		}
		
	}
}

}
