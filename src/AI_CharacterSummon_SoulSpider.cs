/*
 * Soul-spider summon AI that chooses its target layer the same way as the skull sword and uses a
 * single Y-preferring approach. It attacks only at near-contact range. Discovering a target caps
 * exist_duration at 2 and restarts its timer.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using ExitGames.Client.Photon;
 




namespace Solvenex
{
	public class AI_CharacterSummon_SoulSpider : AI_CharacterSummon_Monster
	{
		public AI_CharacterSummon_SoulSpider()
		{

		}

		protected override void Start()
		{
			base.Start();
		}
		protected override void resetTarget()
		{
			base.resetTarget();

			Transform target_layer = monster_layer;
			if (master != null)
			{
				
				if (master.MyCreateureType == Creature.CreatureType.Enemy)
				{
					target_layer = ddSystem.stageCtrl.cur_stage.hero_layer;
				}
			}
			if (null == attack_target)
			{
				attack_target = MyAI.getNearestTransform(target_layer, transform, 8f);
			}
			else
			{
				Transform temp = MyAI.getRandomTransformDiscovered(target_layer, transform, 5f);
				if (temp != null)
				{
					attack_target = temp;
				}
			}
			if (attack_target == null)
			{
				attack_target = MyAI.getNearestTransformWtihOtherTeam(hero_layer, transform, 8f,monster.MyTeamType);
			}
		}
		protected override void discoverTarget()
		{
			base.discoverTarget();
			reset_target_time = 2f;
			// The duration is only ever shortened: one already at or below 2 is left alone, and
			// the timer restarts only when capping.
			if (exist_duration > 2f)
			{
				exist_duration_timer = 0f;
				exist_duration = 2f;
			}
		}
		protected override void move()
		{
			base.move();
			if (m_moveType == MOVE_TYPE.NONE)
			{
				beginMoveToTargetYPrefered(2f, 4, 0.2f);
			}
			// This runs every tick after the pattern choice, so being blocked overrides the
			// approach.
			if (monster.moveHandler.isBlock())
			{
				beginBlockMove(2f);
			}
		}

		protected override void attack()
		{
			base.attack();
			if (doAttack && anim.isCanAtk())
			{
				// There is no alignment check, only a distance under 0.2, so the spider must
				// nearly touch its target.
				if (dist_2_target < 0.2f)
				{
					doAttack = false;
					turnToTarget();
					anim.attack0();
				}
			}
		}

	}
}
