/*
 * Drives a salamander monster through the MonsterAI hooks. Movement alternates: when Rest is
 * entered from another move type it pauses briefly, then it approaches when farther than 3 units
 * and backs away otherwise, with lastFrame_type recording the previous type. Attacks pick attack0
 * when level with the target but more than 1.5 units away, or the skill within 3.5 units. While
 * the skill dashes forward, the dash direction is aimed at the target and sent to other clients.
 */
using UnityEngine;
using Solvenex;

namespace Solvenex {
public class AI_Giant_Salamander : MonsterAI {

	override protected void Start()
	{
		base.Start();

		monster.MaxEstimatespeed = 10;
	}

	override protected void resetTarget()
	{
		base.resetTarget();
		if (null == attack_target) {
			attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 8.5f);
		}
		else {
			Transform new_target = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 5f);
			if (null != new_target) {
				attack_target = new_target;
			}
		}
	}

	override protected void discoverTarget()
	{
		base.discoverTarget();
		reset_target_time = 2;
	}

	MonsterMoveType lastFrame_type;
	override protected void move()
	{
		base.move();

		if (m_moveType == MonsterMoveType.Rest) {
			// lastFrame_type holds the type from the end of the previous move call, so a Rest that
			// has just begun starts with a 0.3 to 1 second pause.
			if (lastFrame_type != MonsterMoveType.Rest) {
				beginRest(Random.Range(0.3f, 1f));
			}
			else if (dist_2_target > 3) {
				beginMoveToTargetYPrefered(3, 5, 2.5f);
			}
			else{
				beginMoveAwayTargetXAwayYNear(Random.Range(0.5f, 1.5f));
			}
		}
		if (monster.moveHandler.isBlock()) {
			beginBlockMove(2f);
		}

		lastFrame_type = m_moveType;
	}

	override protected void attack()
	{
		base.attack();
		if (doAttack && dist_2_target < monster.AttackDis && diff_y_abs < 0.2f && diff_x_abs > 1.5f && monsterAnim.isCanAtk())
		{
			doAttack = false;
			// If attack_timer is below half of attack_rate it is raised to the full rate; for
			// example, rate 2 and timer 0.5 becomes 2.
			if (attack_timer < attack_rate / 2.0f)
			{
				attack_timer = attack_rate;
			}
			turnToTarget();
			monsterAnim.attack0();
		}
		else if (doSkill && dist_2_target < 3.5f && diff_y_abs < 0.2f && monsterAnim.isCanSkill())
		{
			doSkill = false;
			turnToTarget();
			monsterAnim.skill();
		}

		if (!monsterAnim.isNotInState("skill") && monster.isDashFont) {
			Vector2 offset;
			offset = attack_target.position - transform.position;
			// The horizontal part takes the facing sign and is made at least as large as the
			// vertical part, so the dash is never steeper than 45 degrees: an offset of (0.5, 2)
			// facing right becomes (2, 2) before normalizing.
			if (Mathf.Abs(offset.x) < Mathf.Abs(offset.y)) {
				offset.x = Mathf.Abs(offset.y) * monster.getDir();
			}else {
				offset.x = Mathf.Abs(offset.x) * monster.getDir();
			}
			monster.dash_dir = offset.normalized;
			monster.photonView.RPC("RpcSetDashDirInDashFront", PhotonTargets.Others, monster.dash_dir);
		}
	}
}

}
