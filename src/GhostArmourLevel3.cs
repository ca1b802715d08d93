/*
 * A third-level melee guardian whose HP, defence and hit damage are percentages of its owner's
 * stats. Base Update refreshes targets and calls Move; this class's Update then calls Attack, so
 * Attack reads the diff and dist_to_target that Move wrote earlier in the same frame. Move picks
 * among three modes: Normal approach, a timed BlockMove when the move handler reports a block, and
 * a timed sidestep around the target while the attack is on cooldown. Animator state hashes decide
 * when it may move or attack, and IsCanMove also starts the move animation.
 */
using UnityEngine;

namespace Solvenex
{
	public class GhostArmourLevel3 : GhostArmourBase
	{
		protected enum MonsterMoveType
		{
			BlockMove,
			Normal,
			MoveAroundForTargetOneSideAnotherWay
		}

		public int attack_percent_of_owner = 70;
		public int hp_percent_of_owner = 70;
		public int defence_percent_of_owner = 70;
		public int hp_add_percent = 30;
		/// <summary>
		/// Attack only starts when dist_to_target is below this distance.
		/// </summary>
		public float attack_dist = 1.2f;
		/// <summary>
		/// Cooldown in seconds; it also sets how long the guardian keeps trying to sidestep after
		/// each attack.
		/// </summary>
		public float attack_rate = 1.5f;
		private float attack_timer = 0f;
		[System.NonSerialized]
		public bool isCanFindTarget = true;
		protected MonsterMoveType m_moveType = MonsterMoveType.Normal;
		/// <summary>
		/// Each state check reloads this first, so it always reflects the current frame.
		/// </summary>
		private AnimatorStateInfo cur_stateInfo;
		/// <summary>
		/// Written by Move toward the current target or owner; Attack and the facing checks read
		/// it.
		/// </summary>
		private Vector3 diff;
		private float dist_to_target;
		private Transform move_target;
		protected override void Start()
		{
			base.Start();
			transform.parent = ddSystem.stageCtrl.cur_stage.hero_layer;
			cur_stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			// Lets it close in a little further than the base value of 1.2.
			min_dist_to_target = 1f;
			DamageInfo damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			// Example: owner attack 43 gives 0.7 × 43 = 30.1, stored as 30.
			damageInfo.damage = (int)((attack_percent_of_owner / 100f) * owner.propertiesInspector.attack);
			damageInfo.attacker_team_type = owner.MyTeamType;
		}

		public override void born()
		{
			base.born();
			propertiesInspector.maxHp = hp_percent_of_owner * owner.propertiesInspector.maxHp / 100;
			propertiesInspector.defence = defence_percent_of_owner * owner.propertiesInspector.defence / 100;
			propertiesInspector.CurrentHp = propertiesInspector.maxHp;
			if (owner != null && owner.IsOwner == true)
			{
				ddSystem.achievementMgr.GainAchievement(AchievementType.Ghost_Guardian);
			}
		}

		protected override void ResetTarget()
		{
			// Unlike Level2, it searches from its own position and runs in every input layer
			// except IGNORE.
			if (ddSystem.inputCtrl.inputLayer != InputController.InputLayer.IGNORE)
			{
				target = MyAI.getNearestTransform(monster_layer.transform, transform, 8f);
				if (target == null)
				{
					target = MyAI.getNearestTransformWtihOtherTeam(hero_layer, transform, 8f, owner.MyTeamType);
				}
				if (isCanFindTarget == false)
				{
					target = null;
				}
			}
		}

		protected override void Update()
		{
			// Checked before base.Update, so a dead guardian skips targeting, movement and the
			// birth countdown.
			if (!IsAlive)
			{
				return;
			}
			base.Update();
			if (owner == null)
			{
				return;
			}
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer.born"))
			{
				return;
			}
			Attack();
		}

		void Attack()
		{
			if (target == null)
			{
				return;
			}
			// The timer keeps falling below zero while the target is out of range. Once it has
			// expired, an attack starts only in range and in an idle, move or run state. While the
			// timer is still positive, every frame requests a sidestep, but
			// beginMoveAroundForTargetOneSideAnotherWay ignores it while one is already running.
			attack_timer -= Time.deltaTime;
			if (attack_timer < 0f)
			{
				if (dist_to_target < attack_dist && IsCanAtk())
				{
					attack_timer = attack_rate;
					DoAttack();
					m_moveType = MonsterMoveType.Normal;
					if (getDir() * diff.x < 0)
					{
						moveHandler.needTurn = true;
					}

				}
			}
			else
			{
				if (IsCanMove())
				{
					// The sidestep lasts up to 4 seconds, to a random distance between 1.2 and 3
					// from the target.
					beginMoveAroundForTargetOneSideAnotherWay(4f, UnityEngine.Random.Range(1.2F, 3F), 0.12f);
				}
			}
		}

		protected override void Move()
		{
			if (target == null)
			{
				to_pos = owner.transform.localPosition;
				move_target = owner.transform;
			}
			else
			{
				to_pos = target.transform.localPosition;
				move_target = target;
			}
			diff = to_pos - transform.localPosition;
			dist_to_target = MyMath.Distance(to_pos, transform.localPosition);
			// No steering is issued during attack0–2 or skill states.
			if (!IsAttacking())
			{
				if (m_moveType == MonsterMoveType.Normal)
				{
					MoveToTargetYPredered();
				}
				else if (m_moveType == MonsterMoveType.BlockMove)
				{
					UpdateBlockMove();
				}
				else if (m_moveType == MonsterMoveType.MoveAroundForTargetOneSideAnotherWay)
				{
					if (target == null)
					{
						m_moveType = MonsterMoveType.Normal;
					}
					else
					{
						UpdateMoveAroundForTargetOneSideAnotherWay();
					}
				}
				// Checked after the mode update; beginBlockMove ignores repeat calls while a block
				// move is already running, so the 2-second window is not extended.
				if (moveHandler.isBlock())
				{
					beginBlockMove(2);
				}
			}
		}
		private void MoveToTargetYPredered()
		{
			if (dist_to_target < min_dist_to_target)
			{
				Idle();
				return;
			}
			bool isCanMove = IsCanMove();
			if (isCanMove)
			{
				Vector2 moveToTargetYPreferred = MyAI.moveToTargetYPreferred(to_pos, transform.position, speed, 30);
				moveHandler.offset_x = moveToTargetYPreferred.x;
				moveHandler.offset_y = moveToTargetYPreferred.y;
				if (getDir() * diff.x < 0)
				{
					moveHandler.needTurn = true;
				}
			}
		}

		private Vector2 blockMove_moveDiff;
		private DIR blockMove_target_dir_in_y;
		private DIR blockMove_target_dir_in_x;
		private float blockMove_moveDiffTimer = 0f;
		private float blockMove_timer = 0f;
		/// <summary>
		/// The target's side in x and y is recorded once, at the start, and kept for the whole
		/// window.
		/// </summary>
		protected void beginBlockMove(float time)
		{
			if (move_target == null)
			{
				return;
			}
			if(m_moveType == MonsterMoveType.BlockMove)
			{
				return;
			}
			blockMove_timer = time;
			m_moveType = MonsterMoveType.BlockMove;
			if (move_target.position.y > transform.position.y)
			{
				blockMove_target_dir_in_y = DIR.UP;
			}
			else
			{
				blockMove_target_dir_in_y = DIR.DOWN;
			}
			if (move_target.position.x > transform.position.x)
			{
				blockMove_target_dir_in_x = DIR.RIGHT;
			}
			else
			{
				blockMove_target_dir_in_x = DIR.LEFT;
			}

		}
		private void UpdateBlockMove()
		{
			blockMove_timer -= Time.deltaTime;
			if (blockMove_timer < 0f)
			{
				// The mode ends when the timer runs out, but this frame still applies the
				// block-move offsets.
				m_moveType = MonsterMoveType.Normal;
			}
			bool isCanMove = IsCanMove();
			if (isCanMove)
			{
				blockMove_moveDiffTimer -= Time.deltaTime;
				var targetPos = move_target.position;
				float dist = MyMath.Distance(targetPos, transform.position);
				// A new direction is chosen every 0.5 s and reused in between.
				if (blockMove_moveDiffTimer < 0f)
				{
					blockMove_moveDiffTimer = 0.5f;
					blockMove_moveDiff = Vector2.zero;
					// Left blocked while getDir is positive, or right blocked while it is
					// negative: head straight at the target. Any other horizontal block: move up
					// or down toward the target's recorded side. A vertical block: slide toward
					// the target's recorded x side, nudged by LastFlyEndInertia_time toward each
					// free vertical side (both free cancel out). No block: head straight, and
					// return to Normal within 0.8.
					if (!moveHandler.canLeft && getDir() > 0 || !moveHandler.canRight && getDir() < 0)
					{
						blockMove_moveDiff.x = move_target.position.x - transform.position.x;
						blockMove_moveDiff.y = move_target.position.y - transform.position.y;
					}
					else if (!moveHandler.canLeft || !moveHandler.canRight)
					{

						if (blockMove_target_dir_in_y == DIR.UP)
						{
							blockMove_moveDiff.y = 1;
						}
						else
						{
							blockMove_moveDiff.y = -1;
						}
					}
					else if (!moveHandler.canUp || !moveHandler.canDown)
					{
						if (blockMove_target_dir_in_x == DIR.RIGHT)
						{
							blockMove_moveDiff.x = 1;
						}
						else
						{
							blockMove_moveDiff.x = -1;
						}
						if (moveHandler.canUp == true)
						{
							blockMove_moveDiff.y += LastFlyEndInertia_time;

						}
						if (moveHandler.canDown == true)
						{
							blockMove_moveDiff.y -= LastFlyEndInertia_time;

						}
					}
					else
					{
						blockMove_moveDiff.x = move_target.position.x - transform.position.x;
						blockMove_moveDiff.y = move_target.position.y - transform.position.y;
						if (dist < 0.8f)
						{
							m_moveType = MonsterMoveType.Normal;
						}
					}
					// Tripling y before normalizing favours vertical travel: (1, 1) becomes (1,
					// 3), about (0.32, 0.95) × MoveSpeed.
					blockMove_moveDiff.y *= 3;
					blockMove_moveDiff = blockMove_moveDiff.normalized * MoveSpeed;
				}
				moveHandler.offset_x = blockMove_moveDiff.x;
				moveHandler.offset_y = blockMove_moveDiff.y;
				if (diff.x * getDir() < 0)
				{
					moveHandler.needTurn = true;
				}
			}

		}

		Vector3 MoveAroundForTargetOneSideAnotherWay_toPos;
		float MoveAroundForTargetOneSideAnotherWay_timer;
		/// <summary>
		/// The destination is computed once from the target here and does not follow the target
		/// later.
		/// </summary>
		protected void beginMoveAroundForTargetOneSideAnotherWay(float time, float away_dist, float angle)
		{
			if (m_moveType == MonsterMoveType.MoveAroundForTargetOneSideAnotherWay)
			{
				return;
			}
			m_moveType = MonsterMoveType.MoveAroundForTargetOneSideAnotherWay;
			MoveAroundForTargetOneSideAnotherWay_timer = time;
			MoveAroundForTargetOneSideAnotherWay_toPos = MyAI.getAroundForTargetOneSideAnotherWay(target, transform, away_dist, angle);
		}
		private void UpdateMoveAroundForTargetOneSideAnotherWay()
		{
			MoveAroundForTargetOneSideAnotherWay_timer -= Time.deltaTime;
			if (MoveAroundForTargetOneSideAnotherWay_timer < 0f)
			{
				m_moveType = MonsterMoveType.Normal;
			}
			bool isCanMove = IsCanMove();
			if (isCanMove)
			{
				Vector2 moveDiff = Vector2.zero;
				moveDiff.x = MoveAroundForTargetOneSideAnotherWay_toPos.x - transform.position.x;
				moveDiff.y = MoveAroundForTargetOneSideAnotherWay_toPos.y - transform.position.y;
				moveDiff = moveDiff.normalized * speed;
				moveHandler.offset_x = moveDiff.x;
				moveHandler.offset_y = moveDiff.y;
				// Facing uses diff toward the target, not the sidestep direction, so it keeps
				// looking at the target.
				if (diff.x * getDir() < 0)
				{
					moveHandler.needTurn = true;
				}
				// Reaching within 0.2 of the spot ends the sidestep early.
				if (MyMath.Distance(MoveAroundForTargetOneSideAnotherWay_toPos, transform.position) < 0.2f)
				{
					m_moveType = MonsterMoveType.Normal;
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
			// NewStage also refreshes the hit damage in case the owner's attack changed.
			DamageInfo damageInfo = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			damageInfo.damage = (int)((attack_percent_of_owner / 100f) * owner.propertiesInspector.attack);
			propertiesInspector.maxHp = hp_percent_of_owner * owner.propertiesInspector.maxHp / 100;
			propertiesInspector.defence = defence_percent_of_owner * owner.propertiesInspector.defence / 100;
			if (IsAlive)
			{
				propertiesInspector.CurrentHp += Mathf.CeilToInt(propertiesInspector.maxHp * hp_add_percent / 100);
			}
			else
			{
				IsAlive = true;
				propertiesInspector.CurrentHp = Mathf.CeilToInt(propertiesInspector.maxHp * hp_add_percent / 100);
			}
		}



		bool IsAttacking()
		{
			UpdateCurrentStateInfo();
			if (cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack0") ||
				cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack1")||
				cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack2") ||
				cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skill") )
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns false during any transition. From idle or run it starts a cross-fade to move and
		/// returns true straight away.
		/// </summary>
		bool IsCanMove()
		{
			UpdateCurrentStateInfo();
			if(animator.IsInTransition(0))
			{
				return false;
			}
			if (cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") ||
				cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.run"))
			{
				animator.CrossFade("move", LastFlyEndInertia_time);
				return true;
			}
			else if (cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.move"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// DoAttack only starts attack0 from idle or move when not in a transition, although run
		/// also passes this check.
		/// </summary>
		bool IsCanAtk()
		{
			UpdateCurrentStateInfo();
			if (cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") ||
				cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.move") ||
				cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.run"))
			{
				return true;
			}
			return false;
		}

		void Idle()
		{
			UpdateCurrentStateInfo();
			if(animator.IsInTransition(0))
			{
				return;
			}
			if (cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.move") ||
				cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.run"))
			{
				animator.CrossFade("idle", LastFlyEndInertia_time);
			}
		}

		void DoAttack()
		{
			UpdateCurrentStateInfo();
			if (animator.IsInTransition(0))
			{
				return;
			}
			if (cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.idle") ||
				cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.move"))
			{
				animator.CrossFade("attack0", LastFlyEndInertia_time);
			}
		}

		void UpdateCurrentStateInfo()
		{
			cur_stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		}

	}
}
