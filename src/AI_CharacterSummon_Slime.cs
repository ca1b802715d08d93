/*
 * Slime summon AI that targets the monster-layer entity with the smallest vertical gap and
 * approaches preferring vertical alignment. When attack starts the attack animation, it stores the
 * target. While the monster's isDashFont flag is set, it steers the dash toward that target's
 * height and zeroes the dash speed when close. Both values are sent to other clients by RPC.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using ExitGames.Client.Photon;
 



namespace Solvenex
{
	public class AI_CharacterSummon_Slime : AI_CharacterSummon_Monster
	{
		/// <summary>
		/// This holds the target captured when an attack starts and is used to steer the dash; it
		/// is not cleared afterwards.
		/// </summary>
		Transform dashAtk_target;
		public AI_CharacterSummon_Slime()
		{

		}


		protected override void resetTarget()
		{
			base.resetTarget();
			if (null == attack_target)
			{
				attack_target = MyAI.getLeastYDiffTransform(monster_layer, transform, 8f);
			}
			else
			{
				Transform temp = MyAI.getRandomTransformDiscovered(monster_layer, transform, 5f);
				if (temp != null)
				{
					attack_target = temp;
				}
			}

			if (attack_target == null)
			{
				//这里只会返回敌对阵营中最近的physicalEntity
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
			if (m_moveType == MOVE_TYPE.NONE)
			{
				//寻找位置
				int num = Random.Range(0, 10);
				if (num < 2)
				{
					beginRest(Random.Range(0.5f, 1f));
				}
				else
				{
					beginMoveToTargetYPrefered(3f,5,1.2f);
				}
			}
			// This is checked every move tick regardless of the chosen pattern, so beginBlockMove
			// is called even mid-pattern.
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
				if (dist_2_target < monster.AttackDis || monster.moveHandler.isBlock())
				{
					doAttack = false;
					anim.attack0();
					turnToTarget();
					//开始冲刺
					dashAtk_target=attack_target;
				}
			}
			if(monster.isDashFont&&dashAtk_target!=null)
			{
				Vector2 d=Vector2.zero;//方向
				// The dash direction's x is the facing and its y is the raw vertical offset to the
				// target. For example, a target 0.6 higher gives (getDir(), 0.6).
				d.x=monster.getDir();
				d.y=dashAtk_target.position.y-transform.position.y;
				monster.dash_dir=d;
				photonView.RPC("RpcSetDashDirInDashFront",PhotonTargets.Others,monster.dash_dir);
				float dd= MyMath.Distance(transform.position,dashAtk_target.transform.position);
				// Within 0.8 of the target the forward dash speed is set to 0, and the RPC keeps
				// other clients in step.
				if(dd<0.8f)//对准目标且距离较近了就让速度为0
				{
					monster.dashFront_speed=0;
					photonView.RPC("RpcSetDashFrontSpeed",PhotonTargets.Others,monster.dashFront_speed);
				}
			}
		}

		/// <summary>
		/// 技能3的特效，爆炸
		/// </summary>
		[DoNotRename]
		public void SoulErosionAtkEvilExplode()
		{
			
		}
	}

}
