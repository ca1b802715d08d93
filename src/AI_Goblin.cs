/*
 * Drives a goblin monster that targets the nearest hero within 7 units, then within 20. While
 * resting it rests, approaches from one of three ways, or runs when soul erosion is active and the
 * target is over 5 units away horizontally. A run becomes a walk when the goblin is knocked down
 * near the target. Running under soul erosion it dash-attacks within 2.5 units; otherwise a level
 * attack0 within AttackDis is followed by backing off or resting.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex {

public class AI_Goblin : MonsterAI {

    override protected void Start()
    {
        base.Start();
    }

    override protected void resetTarget()
    {
        base.resetTarget();
        if (null == attack_target) {
            attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 7);
        }else{
            attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 20);
        }
    }

    override protected void move()
    {
        base.move();
        if (m_moveType == MonsterMoveType.Rest) {
			if (UnityEngine.Random.Range(0, 10) == 0)
			{
				beginRest(Random.Range(0.2f, 1.5f));
			}
			else if (m_isSoulErosion && diff_x_abs > 5)
			{
				beginRunToTargetYPrefered(3, 3, 5);
			}
			else {
                beginMoveToTargetThreeWay(3f, 2f);
            }
		}
		else if (m_moveType == MonsterMoveType.RunToTargetYPrefered)
		{
			// The negated isNotInState check means beKnockedDown is playing; then, within 4 units
			// horizontally, the run is replaced by a walk.
			if (!monsterAnim.isNotInState("beKnockedDown") && diff_x_abs < 4)
			{
				beginMoveToTargetYPrefered(1, 5, 1.2f);
			}
		}

        if (monster.moveHandler.isBlock()) {
            beginBlockMove(2f);
        }
    }

    override protected void attack()
    {
        base.attack();
		if (m_isSoulErosion && monsterAnim.isRun())
		{
			if (dist_2_target < 2.5f && monsterAnim.isCanAtk())
			{
				monsterAnim.dashAttack();
				beginRest(UnityEngine.Random.Range(0.2f, 1f));
			}
		}
		else if (dist_2_target < monster.AttackDis && diff_y_abs < 0.2f && diff_x_abs > monster.AttackDis / 2f && doAttack && monsterAnim.isCanAtk())
		{
			doAttack = false;
			turnToTarget();
			monsterAnim.attack0();
			int selectDir = UnityEngine.Random.Range(0, 100);
			// selectDir is 0 to 99: under 40 (40%) the goblin backs away, and otherwise it rests.
			if (selectDir < 40)
			{
				beginMoveAwayForTarget(UnityEngine.Random.Range(0.5f, 3f), UnityEngine.Random.Range(3, 6), 0.15f);
			}
			else
			{
                beginRest(UnityEngine.Random.Range(0.2f, 1f));
            }
        }
	}
}

}
