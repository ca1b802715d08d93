/*
 * Drives a berserker goblin that searches for targets within 8 units at first and 20 after. While
 * resting it clears blockages first; otherwise it rests, runs at a far target, backs off when the
 * target is nearly straight above or below, or walks in. Under soul erosion the run also plays the
 * talking attack. Running, or in talking, it dash-attacks within 2.2 units and otherwise uses
 * attack0. During a forward dash the monster's dash direction follows the target's height and is
 * sent to other clients.
 */
using UnityEngine;
using Solvenex;

namespace Solvenex {
public class AI_Goblin_Berserker : MonsterAI {

	public AnimationClip soulErosionAtk;
	private Vector3 dash_dir;

	override protected void Start()
	{
		base.Start();
		monster.MaxEstimatespeed = 10;
	}

	override protected void resetTarget()
	{
		base.resetTarget();
		if (null == attack_target)
		{
			attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 8);
		}
		else {
			attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 20);
		}
	}

	override protected void move()
	{
		base.move();
		if (m_moveType == MonsterMoveType.Rest)
		{
			// The blockage check runs only while resting, and before any random pattern is chosen.
			if (monster.moveHandler.isBlock())
			{
				beginBlockMove(2f);
			}
			else {
				int ran = Random.Range(0, 10);
				if (ran == 0)
				{
					beginRest(Random.Range(0.5f, 1.5f));
				}
				else if (diff_x_abs > 5)
				{
					if (m_isSoulErosion)
					{
						beginRunWithOtherAtkToTargetYPrefered(3, 3, 5, "talking");
						monster.DoAttack("talking", false);
					}
					else {
						beginRunToTargetYPrefered(3, 3, 5);
					}
				}
				else if (diff_x_abs < 1 && diff_y_abs > 0.25f)
				{
					// ran is 1 to 9 here because 0 was already taken, so 1 to 4 give the short
					// retreat and 5 to 9 the long one.
					if (ran < 5)
					{
						beginMoveAwayForTarget(Random.Range(0.5f, 1f), Random.Range(7f, 8f), Random.Range(0, 0.15f));
					}
					else {
						beginMoveAwayForTarget(Random.Range(2f, 4f), Random.Range(7f, 8f), Random.Range(0, 0.15f));
					}
				}
				else
				{
					beginMoveToTargetYPrefered(2, 10, 1.2f);
				}
			}
		} 
		else if (m_moveType == MonsterMoveType.RunToTargetYPrefered || m_moveType == MonsterMoveType.RunWithOtherAtkToTargetYPrefered)
		{
			if (!monsterAnim.isNotInState("beKnockedDown") && diff_x_abs < 4)
			{
				beginMoveToTargetYPrefered(1, 5, 1.2f);
			}
		}
	}
	
	override protected void attack()
	{
		base.attack();
		if (monsterAnim.isRun())
		{
			if (dist_2_target < 2.2f && monsterAnim.isCanAtk())
			{
				monsterAnim.dashAttack();
				dash_dir = attack_target.localPosition - transform.localPosition;
				dash_dir = dash_dir.normalized;
				beginRest(Random.Range(0.2f, 1.5f));
			}
		}
		else if (m_isSoulErosion && !monsterAnim.isNotInState("talking"))
		{
			if (dist_2_target < 2.2f)
			{
				monsterAnim.dashAttackInAnim("talking");
				dash_dir = attack_target.localPosition - transform.localPosition;
				dash_dir = dash_dir.normalized;
				beginRest(Random.Range(0.2f, 1.5f));
			}
		}
		else if (dist_2_target < monster.AttackDis && diff_y_abs < 0.25f && doAttack && monsterAnim.isCanAtk())
		{
			doAttack = false;
			monsterAnim.attack0();
			if (diff_x * monster.getDir() < 0)
			{
				monster.moveHandler.needTurn = true;
			}
			if (Random.Range(0, 100) < 50)
			{
				beginRest(Random.Range(0.2f, 1.5f));
			}
		}

		if (monster.isDashFont)
		{
			Vector2 offset = Vector2.zero;
			offset.x = monster.getDir();
			// x is monster.getDir() and y is the raw height difference, not normalized; for
			// example, getDir() of -1 with the target 0.5 higher gives (-1, 0.5).
			offset.y = attack_target.position.y - transform.position.y;
			monster.dash_dir = offset;
			photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
		}
	}
}

}
