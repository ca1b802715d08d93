/*
 * Drives a monster that starts in the unactivated animation and moves through the states held in
 * m_state. When no target is held, resetTarget sets Born with a 1 second timer, which move counts
 * down to Normal. Normal keeps its distance and faces the target, and switches to Escape below a
 * third of max health, where it only moves away. Attacks run in Normal and Escape only: a melee
 * attack up close and a ranged attack that is handed the target farther out.
 */
using UnityEngine;
using Solvenex;
using OPS.Obfuscator.Attribute;

namespace Solvenex {
public class AI_GhostWood : MonsterAI {

	private enum GhostWoodState
	{
		Un_Active = 0,
		Born = 1,
		Normal = 2,
		Escape = 3
	}

	private GhostWoodState m_state;
	private float m_state_timer;

	override protected void Start()
	{
		base.Start();
		monsterAnim.unactivated();
		attack_rate = 2.5f;
	}

	override protected void resetTarget()
	{
		base.resetTarget();
		if (null == attack_target)
		{
			attack_target = MyAI.getNearestTransform(hero_layer.transform, transform, 8);
			// Born and its timer are set on every reset without a target, even when the search
			// returns null.
			m_state = GhostWoodState.Born;
			m_state_timer = 1f;
		}
		else
		{
			Transform new_target = MyAI.getRandomTransformDiscovered(hero_layer.transform, transform, 12);
			if (new_target != null)
			{
				attack_target = new_target;
			}
		}
	}

	override protected void discoverTarget()
	{
		base.discoverTarget();
		monsterAnim.born();
		reset_target_time = 4;
	}

	override protected void move()
	{
		base.move();
		if (m_state == GhostWoodState.Born)
		{
			m_state_timer -= Time.deltaTime;
			if (m_state_timer < 0)
			{
				m_state = GhostWoodState.Normal;
			}
		}
		else if (m_state == GhostWoodState.Normal)
		{
			if (m_moveType == MonsterMoveType.Rest)
			{
				if (diff_x_abs > 3)
				{
					beginRest(1);
				}
				else
				{
					beginMoveAwayForTarget(Random.Range(0.5f, 2f), 7, Random.Range(0, 0.1f));
				}
			}
			// While idle with no attack playing, the monster turns when the target is on the side
			// opposite its facing.
			if (m_moveType == MonsterMoveType.Rest && diff_x * monster.getDir() < 0f && !monsterAnim.isAttacking())
			{
				monster.moveHandler.needTurn = true;
			}
			// For example, with maxHp 300 the state switches to Escape once CurrentHp drops below
			// 100.
			if (monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp / 3)
			{
				m_state = GhostWoodState.Escape;
			}
		}
		else if (m_state == GhostWoodState.Escape)
		{
			if (m_moveType == MonsterMoveType.Rest)
			{
				beginMoveAwayTargetXAwayYNear(2);
			}
		}
	}

	override protected void attack()
	{
		base.attack();
		if (m_state == GhostWoodState.Normal || m_state == GhostWoodState.Escape)
		{
			if (doAttack && monsterAnim.isNotInState("unactivated"))
			{
				// Distance is computed here directly rather than taken from dist_2_target.
				float dist = MyMath.Distance(attack_target.position, transform.position);
				if (dist < 2.5f && diff_y_abs < 0.5f)
				{
					doAttack = false;
					monsterAnim.attack0();
					// Each attack sets the cooldown for the next one: 2 after melee and 3.5 after
					// the ranged attack.
					attack_rate = 2;
				}
				else if (dist > 2 && dist < 20)
				{
					doAttack = false;
					monsterAnim.attack1();
					BroadcastMessage("MsgSetupAttackTarget", attack_target);
					attack_rate = 3.5f;
				}
				else
				{
					// Out of range for both attacks, reset_target_timer is drained by twice the
					// frame time.
					reset_target_timer -= Time.deltaTime * 2;
				}
			}
		}
	}
}

}
