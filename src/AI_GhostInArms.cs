/*
 * Drives an armed ghost monster through the MonsterAI hooks, and 2 seconds after start raises its
 * attack and maximum health by the stage level and refills health. Targeting prefers the nearest
 * hero within 9 units, then may switch to a random discovered hero within 8. Movement picks a
 * pattern while resting and escapes blockages. The attack hook starts the skill animation at close
 * range and keeps the monster from pressing into a target just in front of it.
 */
using UnityEngine;
using System.Collections;
using Solvenex;

namespace Solvenex {

public class AI_GhostInArms : MonsterAI {

	override protected void Start()
	{
		base.Start();
		StartCoroutine(makeMonsterStronger());
	}

	/// <summary>
	/// 由于编辑器限制, 这里没有办法修改怪物相关属性, 所以暂时只能在程序运行中修改
	/// </summary>
	IEnumerator makeMonsterStronger()
	{
		yield return new WaitForSeconds(2);
		Monster m = GetComponent<Monster>();
		// Stat gain scales with the stage level: at level 3 attack gains 15 and maxHp gains 120,
		// and current HP is then set to the new maximum.
		m.propertiesInspector.attack += 5 * (int)ddSystem.stageCtrl.level;
		m.propertiesInspector.maxHp += 40 * (int)ddSystem.stageCtrl.level;
		m.propertiesInspector.CurrentHp = m.propertiesInspector.maxHp;
	}

	override protected void resetTarget()
	{
		base.resetTarget();
		if (null == attack_target)
		{
			attack_target = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 9f);
		}
		else
		{
			// The reset interval is set back to 3 on every reset while a target is already held.
			reset_target_time = 3;
			Transform new_target = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 8f);
			if (new_target != null)
			{
				attack_target = new_target;
			}
		}
	}

	override protected void move()
	{
		base.move();
		if (m_moveType == MonsterMoveType.Rest) {
			int ran = Random.Range(0, 10);
			if (ran == 0) {
				beginRest(Random.Range(0.5f, 1.5f));
			}
			else if (diff_x_abs < diff_y_abs) {
				beginMoveAwayTargetXAwayYNear(Random.Range(1f, 2f));
			}
			else if (ran < 4) {
				beginMoveToTargetThreeWay(Random.Range(2f, 4f), 2f);
			}
			else if (ran < 7) {
				beginMoveToTargetYPrefered(Random.Range(1f, 2f), 5, 1.8f);
			}
			else{
				beginMoveToAround(Random.Range(1f, 2f), 1.8f, Random.Range(2f, 4f));
			}
		}
		if (monster.moveHandler.isBlock()) {
			beginBlockMove(2f);
		}
	}

	override protected void attack()
	{
		base.attack();
		if (doAttack && dist_2_target < monster.AttackDis && diff_y_abs < 0.35f && monsterAnim.isCanAtk())
		{
			doAttack = false;
			turnToTarget();
			monsterAnim.skill();
			if (Random.Range(0, 10) < 5)
			{
				beginRest(Random.Range(0.5f, 1f));
			}
		}
		// While the skill animation is in its first 40% and the target is within 1 unit on the
		// facing side, the monster is pushed backwards at 30% of MoveSpeed.
		if (!monsterAnim.isNotInState("skill") && diff_x * monster.getDir() > 0 && dist_2_target < 1 && monsterAnim.cur_stateInfo.normalizedTime < 0.4f) {
			monster.moveHandler.offset_x = -monster.getDir() * monster.MoveSpeed * 0.3f;
		}

		// A forward dash is stopped when the target is within 1 unit on the facing side, and the
		// zero speed is sent to the other clients.
		if (monster.isDashFont && diff_x * monster.getDir() > 0 && dist_2_target < 1) {
			monster.dashFront_speed = 0;
			photonView.RPC("RpcSetDashFrontSpeed", PhotonTargets.Others, monster.dashFront_speed);
		}
	}
}

}
