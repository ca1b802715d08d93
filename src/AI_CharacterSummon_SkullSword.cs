/*
 * Drives a summoned skull-sword monster by overriding the base summon AI's targeting, movement and
 * attack hooks. Start grants an achievement on the owning client. resetTarget picks a target layer
 * from the master's creature type. move picks a random movement pattern whenever none is running.
 * attack plays one of two attack animations once the target is lined up.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using ExitGames.Client.Photon;
 


namespace Solvenex
{
	public class AI_CharacterSummon_SkullSword : AI_CharacterSummon_Monster
	{
		public AI_CharacterSummon_SkullSword()
		{

		}

		protected override void Start()
		{
			base.Start();
			// Only the client that owns the master grants the achievement.
			if (master != null && master.IsOwner)
			{
				ddSystem.achievementMgr.GainAchievement(AchievementType.Skull_Servants);
			}
		}

		protected override void resetTarget()
		{
			base.resetTarget();

			Transform target_layer = monster_layer;
			if (master != null)
			{
				// A summon whose master is an Enemy hunts the hero layer; otherwise it hunts the
				// monster layer.
				if (master.MyCreateureType == Creature.CreatureType.Enemy)
				{
					target_layer = ddSystem.stageCtrl.cur_stage.hero_layer;
				}
			}
			// With no target it takes the nearest one within 8. With a target it switches to a
			// random discovered one within 5, and keeps the current one if none is found.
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
			// As a fallback it takes the nearest hero-layer entity within 8 whose team differs
			// from this monster's.
			if (attack_target == null)
			{
				attack_target = MyAI.getNearestTransformWtihOtherTeam(hero_layer, transform, 8f,monster.MyTeamType);
			}
		}
		protected override void discoverTarget()
		{
			base.discoverTarget();
			reset_target_time = 3f;
		}

		protected override void move()
		{
			base.move();
			// num runs from 0 to 9, and 0–1 (20%) rests. Within 0.5 of the target, 2–4 backs away
			// and 5–9 moves away in x while closing in y. Otherwise 2–5 approaches preferring Y
			// and 6–9 uses the three-way approach.
			if (m_moveType == MOVE_TYPE.NONE)
			{

				//寻找位置
				int num = Random.Range(0, 10);
				if (num < 2)
				{
					beginRest(Random.Range(0.5f, 1.5f));
				}
				else if (dist_2_target < 0.5f)
				{
					if (num < 5)
					{
						beginMoveAwayForTarget(Random.Range(0.5f, 2f), Random.Range(3f, 5f), Random.Range(0.0f, 0.15f));
					}
					else
					{
						beginMoveAwayTargetXAwayYNear(Random.Range(0.5f, 2f));
					}
				}
				else if (num < 6)
				{
					beginMoveToTargetYPrefered(3f, 5, 1.3f);
				}
				else
				{
					beginMoveToTargetThreeWay(3f, 3f);
				}
			}
		}

		protected override void attack()
		{
			base.attack();
			if (doAttack && anim.isCanAtk())
			{
				// It attacks when in range, on nearly the same row (y gap under 0.2) and not
				// stacked horizontally (x gap over 0.3), or whenever movement is blocked.
				if ((dist_2_target < monster.AttackDis && diff_y_abs < 0.2f && diff_x_abs > 0.3f) || monster.moveHandler.isBlock())
				{
					doAttack = false;
					turnToTarget();


					{
						int temp = UnityEngine.Random.Range(0, 10);
						// Within 1.1 it picks attack1 70% of the time; farther away it always uses
						// attack0.
						if (temp < 7 && dist_2_target < 1.1f)
						{
							anim.attack1();
						}
						else
						{
							anim.attack0();
						}
					}

					// There is a 40% chance of a short pause after each swing.
					if (Random.Range(0, 10) < 4)
					{
						beginRest(Random.Range(0.4f, 1f));
					}
				}
			}
		}
	}



}
