/*
 * A second-level ghost that fights: born and NewStage copy a share of the owner's max HP and
 * defence. Every reset interval it targets the nearest monster within 8 units of the owner, or
 * else an enemy-team hero within 8 units of itself. Each frame it steers toward that target, or
 * toward the owner when there is none.
 */
using UnityEngine;

namespace Solvenex
{
	public class GhostArmourLevel2 : GhostArmourBase
	{
		public int hp_percent_of_character = 50;
		public int defence_percent_of_owner = 50;
		public int hp_add_percent = 30;
		protected override void Start()
		{
			base.Start();
			transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
		}
		public override void born()
		{
			base.born();
			// Integer math truncates: 50 × 301 / 100 gives 150.
			propertiesInspector.maxHp = hp_percent_of_character * owner.propertiesInspector.maxHp / 100;
			propertiesInspector.defence = defence_percent_of_owner * owner.propertiesInspector.defence / 100;
			propertiesInspector.CurrentHp = propertiesInspector.maxHp;
		}
		protected override void Move()
		{
			if (target == null)
			{
				to_pos = owner.transform.localPosition;
			}
			else
			{
				to_pos = target.transform.localPosition;
			}

			MoveAroundToTarget();
		}

		void MoveAroundToTarget()
		{
			Vector3 diff = to_pos - transform.localPosition;
			Vector3 diff1 = diff;
			diff1.y = diff1.y * 2.5f;
			float dist = diff1.magnitude;
			if (dist < min_dist_to_target)
			{
				return;
			}

			// The multiplier is capped at 1.7; e.g. dist 3.7 adds (3.7 − 1.2) / 2.5 = 1 to
			// LastFlyEndInertia_time before the cap.
			float cur_speed = speed * Mathf.Min(LastFlyEndInertia_time + (dist - min_dist_to_target) / 2.5f, 1.7f);

			diff = diff.normalized * cur_speed;
			moveHandler.offset_x = diff.x;
			moveHandler.offset_y = diff.y;
			// Faces its direction of travel, unlike Level1, which mirrors the owner.
			if (getDir() * diff.x < 0)
			{
				moveHandler.needTurn = true;
			}
		}

		protected override void ResetTarget()
		{
			// Targets are only refreshed in the NORMAL input layer; otherwise the previous target
			// is kept.
			if (ddSystem.inputCtrl.inputLayer == InputController.InputLayer.NORMAL)
			{
				target = MyAI.getNearestTransform(monster_layer, owner.transform, 8f);
				if (target == null)
				{
					target = MyAI.getNearestTransformWtihOtherTeam(hero_layer, transform, 8f, owner.MyTeamType);
				}
			}
		}

		protected override void NewStage()
		{
			base.NewStage();
			if (owner == null)
			{
				return;
			}
			propertiesInspector.maxHp = hp_percent_of_character * owner.propertiesInspector.maxHp / 100;
			propertiesInspector.defence = defence_percent_of_owner * owner.propertiesInspector.defence / 100;
			if (IsAlive)
			{
				// The product is divided as integers before CeilToInt, e.g. maxHp 155 gives 4650 /
				// 100 = 46.
				propertiesInspector.CurrentHp += Mathf.CeilToInt(propertiesInspector.maxHp * hp_add_percent / 100);
			}
			else
			{
				// A dead ghost is revived here with only hp_add_percent of its max HP, not full
				// health.
				IsAlive = true;
				propertiesInspector.CurrentHp = Mathf.CeilToInt(propertiesInspector.maxHp * hp_add_percent / 100);
			}
		}
	}
}
