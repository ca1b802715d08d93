/*
 * A first-level ghost that only trails its owner: it lives in the props layer, never picks
 * targets, and grants the Ghost_Servant achievement when born for the local owner.
 */
using UnityEngine;

namespace Solvenex
{
	public class GhostArmourLevel1 : GhostArmourBase
	{
		protected override void Start()
		{
			base.Start();
			transform.parent = ddSystem.stageCtrl.cur_stage.props_layer;
		}

		public override void born()
		{
			base.born();
			if (owner != null && owner.IsOwner == true)
			{
				ddSystem.achievementMgr.GainAchievement(AchievementType.Ghost_Servant);
			}
		}

		protected override void Move()
		{
			// Vertical gaps count 2.5 times in dist; speed rises linearly past min_dist_to_target,
			// e.g. dist 2.7 gives speed × (LastFlyEndInertia_time + 1).
			to_pos = owner.transform.localPosition;
			Vector3 diff = to_pos - transform.localPosition;
			Vector3 diff1 = diff;
			diff1.y = diff1.y * 2.5f;
			float dist = diff1.magnitude;

			if (dist < min_dist_to_target)
			{
				return;
			}
			
			float cur_speed = speed * (LastFlyEndInertia_time + (dist - min_dist_to_target)/1.5f );

			diff = diff.normalized * cur_speed;
			moveHandler.offset_x = diff.x;
			moveHandler.offset_y = diff.y;
			// Turns to match the owner's facing, not its own direction of travel.
			if (getDir() * owner.getDir() < 0)
			{
				moveHandler.needTurn = true;
			}
		}
	}
}
