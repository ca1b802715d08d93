/*
 * Drives a multiplayer boss: an intro sequence, a timed state machine and four cooldown-gated
 * attacks, each with its own movement while its animation plays. Update runs every frame; the
 * defence-window check runs on any active client, but targeting, state changes and attacks run
 * only on the master client while a hero is alive. The battle state moves the boss to random
 * points from a grid built at Start, then approaches and backs off from one hero target. Each
 * attack records its target, and UpdateAtkingMove reads that target to steer the boss while the
 * matching animator state is playing.
 */
namespace Solvenex
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	public class AI_Boss_GhostGeneral : BossAI
	{
		/// <summary>
		/// Ready waits for the fight to start; after that Update switches between Battle and Rest.
		/// Rampage is not used by any branch here.
		/// </summary>
		private enum GhostGeneral_State
		{
			Ready,
			Rest,
			Battle,
			Rampage,
		}
		/// <summary>
		/// Corners of the area the boss moves in. LB_corner holds the lower x and y and RT_corner
		/// the upper, since Start loops from one to the other.
		/// </summary>
		public Vector2 LB_corner;
		public Vector2 RT_corner;

		DDSystem ddSystem;
		Monster monster;
		MonsterAnim monsterAnim;
		BodyCollideDetector m_bodyCollideDetector;
		GhostGeneral_State m_state;
		float m_state_timer;

		/// <summary>
		/// Starts true so the first battle move picks a point to move to before closing in on the
		/// target.
		/// </summary>
		bool isNeedResetMoveP = true;
		/// <summary>
		/// Latches once the Monster reports death, so the AI stops for good while the defence check
		/// keeps running.
		/// </summary>
		bool isBossDied = false;
		/// <summary>
		/// Grid of candidate move points with a step of 1 inside the corners, filled once in Start.
		/// </summary>
		List<Vector2> move_points_list;
		List<Creature> attack_target_list;

		public List<DictionaryOfGameLanguageAndString> m_startDialog;
		int m_currentStartDialogIndex = 0;
		bool isHadStartAnim = false;
		/// <summary>
		/// Returns the current intro line in the selected language, then advances the index by one.
		/// </summary>
		private string NextStartDialog()
		{
			return m_startDialog[m_currentStartDialogIndex++][GameSettingMgr.singleton.language];
		}
		/// <summary>
		/// True once every intro line has been used; an empty list is finished at once.
		/// </summary>
		private bool IsEndStartDialog()
		{
			if (m_currentStartDialogIndex >= m_startDialog.Count) { return true; }
			return false;
		}

		protected override void Start()
		{
			base.Start();

			monster = GetComponent<Monster>();
			monsterAnim = GetComponent<MonsterAnim>();
			ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			m_bodyCollideDetector = transform.Find("noumenon").GetComponent<BodyCollideDetector>();
			monsterAnim.unactivated();

			move_points_list = new List<Vector2>();
			// Builds the grid including both ends: with LB_corner (0,0) and RT_corner (2,1) it
			// holds x 0,1,2 times y 0,1, giving six points.
			for (float x = LB_corner.x; x <= RT_corner.x; x++)
			{
				for (float y = LB_corner.y; y <= RT_corner.y; y++)
				{
					move_points_list.Add(new Vector2(x, y));
				}
			}

			attack_target_list = new List<Creature>();

			// Base cooldowns in seconds. Each first timer is a random phase drawn from the
			// unscaled interval, so the four attacks are not all ready at the same moment.
			cast_shockwave_interval = 4f;
			cast_triple_atk_interval = 4f;
			cast_defence_interval = 6f;
			cast_dash_interval = 10f;
			cast_shockwave_timer = Random.Range(0f, cast_shockwave_interval);
			cast_triple_atk_timer = Random.Range(0f, cast_triple_atk_interval);
			cast_defence_timer = Random.Range(0f, cast_defence_interval);
			cast_dash_timer = Random.Range(0f, cast_dash_interval);
			// The global cooldown factor scales only the later intervals, not the first timers
			// drawn above.
			cast_shockwave_interval *= GameSettingMgr.singleton.CD_Interval;
			cast_triple_atk_interval *= GameSettingMgr.singleton.CD_Interval;
			cast_defence_interval *= GameSettingMgr.singleton.CD_Interval;
			cast_dash_interval *= GameSettingMgr.singleton.CD_Interval;

			// Nightmare shortens three cooldowns by 20%; the triple attack keeps its interval.
			if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
			{
				cast_shockwave_interval *= 0.8f;
				cast_defence_interval *= 0.8f;
				cast_dash_interval *= 0.8f;
			}
		}

		/// <summary>
		/// Marks the intro as played so StopPainting will not replay the birth effects, then starts
		/// the scripted sequence.
		/// </summary>
		public override void StartAnim()
		{
			base.StartAnim();
			isHadStartAnim = true;
			StartCoroutine("StartAnimProcess");
		}
		/// <summary>
		/// Intro timeline: birth animation, a screen and joystick shake at 0.5 s, a 1.5 s pause,
		/// then each intro line for 2 s, then the shockwave animation.
		/// </summary>
		private IEnumerator StartAnimProcess()
		{
			monsterAnim.born();
			yield return new WaitForSeconds(0.5f);
			ddSystem.camCtrl.Shake(0.5f, 0.05f);
			ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
			yield return new WaitForSeconds(1.5f);

			while (!IsEndStartDialog())
			{
				monster.Talking(NextStartDialog(), true, false, false);
				yield return new WaitForSeconds(2f);
			}
			monster.EndTalking();

			monsterAnim.attack0();
		}
		/// <summary>
		/// Ends the intro early. StopCoroutine with a string name matches the coroutine because
		/// StartAnim started it by the same string.
		/// </summary>
		public override void StopPainting()
		{
			base.StopPainting();
			StopCoroutine("StartAnimProcess");
			monster.EndTalking();
			// If the intro never ran, the birth animation and shakes still play once so the boss
			// appears the same way.
			if (!isHadStartAnim)
			{
				monsterAnim.born();
				ddSystem.camCtrl.Shake(0.5f, 0.05f);
				ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
			}
		}

		/// <summary>
		/// Plays the death animation, then drops the soul at 1.8 s and unlocks the item 2 s after
		/// that, 3.8 s after death in all.
		/// </summary>
		public override void BossDie()
		{
			base.BossDie();
			monsterAnim.die();
			StartCoroutine(DropSoul_UnlockItem());
		}
		IEnumerator DropSoul_UnlockItem()
		{
			yield return new WaitForSeconds(1.8f);
			monster.SoulDrop();
			yield return new WaitForSeconds(2f);
			monster.ItemUnLock();
		}

		/// <summary>
		/// Order matters: the defence check runs before the death latch so damage reduction resets
		/// on every client, and the target list is refreshed after the casts, so casts read the
		/// list from the last refresh.
		/// </summary>
		private void Update()
		{
			if (!photonView.isActived) { return; }
			UpdateCheckDefence();

			if (isBossDied) { return; }
			// GhostBoss死了
			if (!monster.IsAlive)
			{
				isBossDied = true;
				return;
			}

			// ai逻辑需由主机运行
			if (!PhotonNetwork.isMasterClient) { return; }
			// 英雄死了，就不跑逻辑了
			if (ddSystem.isHerosDie()) { return; }

			// Ready leaves for Battle, with a 3 to 10 s timer, when any hero is within 12 units in
			// x or when the boss has lost any HP, so a hit from farther away also starts the
			// fight.
			if (m_state == GhostGeneral_State.Ready)
			{
				foreach (Hero hero in ddSystem.heros)
				{
					if (Mathf.Abs(hero.transform.position.x - transform.position.x) < 12f)
					{
						m_state = GhostGeneral_State.Battle;
						m_state_timer = Random.Range(3f, 10f);
						break;
					}
				}
				if (monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp)
				{
					m_state = GhostGeneral_State.Battle;
					m_state_timer = Random.Range(3f, 10f);
				}
			}
			else if (m_state == GhostGeneral_State.Rest)
			{
				// Rest stands idle but still allows attacks, and goes back to Battle when its
				// timer runs out.
				monsterAnim.idle();
				UpdateCastShockwave();
				UpdateCastDefence();
				UpdateCastTripleAtk();
				UpdateCastDash();

				m_state_timer -= Time.deltaTime;
				if (m_state_timer < 0f)
				{
					m_state = GhostGeneral_State.Battle;
					m_state_timer = Random.Range(3f, 10f);
				}
			}
			else if (m_state == GhostGeneral_State.Battle)
			{
				// Battle adds movement to the attack checks and falls to a 0.5 to 1.5 s Rest when
				// its timer runs out.
				UpdateBattleMove();
				UpdateCastShockwave();
				UpdateCastDefence();
				UpdateCastTripleAtk();
				UpdateCastDash();

				m_state_timer -= Time.deltaTime;
				if (m_state_timer < 0f)
				{
					m_state = GhostGeneral_State.Rest;
					m_state_timer = Random.Range(0.5f, 1.5f);
				}
			}

			// These run in every state on the master client, so an attack started in Battle keeps
			// steering after a switch to Rest.
			UpdateAttackTargetList();
			UpdateAtkingMove();
		}

		Transform move_target;
		float reset_move_target_timer = 0f;
		Vector2 move_2_p;
		bool isMoveToP = false;
		bool isMoveAway = false;
		float moveAway_timer = 0f;
		/// <summary>
		/// Picks and refreshes a hero target, then either walks to a chosen grid point or closes in
		/// on the target, and at close range randomly picks a new point or backs away.
		/// </summary>
		private void UpdateBattleMove()
		{
			reset_move_target_timer -= Time.deltaTime;
			// The target is checked again every 1 to 2 s, or at once when there is none.
			if (reset_move_target_timer < 0f || move_target == null)
			{
				// A dead target is dropped so the nearest hero is looked up again instead of
				// keeping a corpse.
				if (reset_move_target_timer < 0f && move_target != null)
				{
					Creature creature = move_target.GetComponent<Creature>();
					if (creature != null && !creature.IsAlive)
					{//看到的目标死了，则从头开始找寻目标
						move_target = null;
					}
				}

				reset_move_target_timer = Random.Range(1f, 2f);
				if (move_target == null)
				{
					// A living target is replaced only when the random lookup with a 6f range
					// returns one.
					move_target = MyAI.getNearestTransform(ddSystem.stageCtrl.cur_stage.hero_layer, transform);
				}
				else
				{
					Transform temp = MyAI.getRandomTransformDiscovered(ddSystem.stageCtrl.cur_stage.hero_layer, transform, 6f);
					if (temp != null)
					{
						move_target = temp;
					}
				}
			}

			if (move_target == null) { return; }
			// Picks a point at most 8 from the target and more than 4 from the boss; it is chosen
			// once and kept until reached.
			if (isNeedResetMoveP)
			{
				isNeedResetMoveP = false;
				isMoveToP = true;
				move_2_p = getSuitMoveP(move_target, 8f, 4f);
			}

			// Movement is written only when the animation allows moving, so attacks in progress
			// are not overridden here.
			bool enableMove = monsterAnim.move();
			if (enableMove)
			{
				if (isMoveToP)
				{
					// The y gap is weighed four times before normalising, so vertical offsets
					// steer harder: a gap of (2, 0.5) becomes (2, 2) and moves diagonally at 1.2
					// times move speed.
					Vector2 dir = move_2_p - (Vector2)transform.position;
					dir.y *= 4;
					dir = dir.normalized * monster.MoveSpeed * 1.2f;
					monster.moveHandler.offset_x = dir.x;
					monster.moveHandler.offset_y = dir.y;

					// A negative product means the target lies opposite the facing from getDir(),
					// so the boss is told to turn.
					if ((move_target.position.x - transform.position.x) * monster.getDir() < 0f)
					{
						monster.moveHandler.needTurn = true;
					}

					float distance = MyMath.DistanceYHalf(move_2_p, transform.position);
					// Arriving within 0.2 ends point movement; the next frames close in on the
					// target instead.
					if (distance < 0.2f)
					{
						isMoveToP = false;
					}
				}
				else
				{
					float y_distance = MyMath.DistanceYHalf(move_target.position, transform.position);
					float x_distance = Mathf.Abs(move_target.position.x - transform.position.x);
					float y_distance2 = Mathf.Abs(move_target.position.y - transform.position.y);
					if (isMoveAway)
					{
						// Backing away mirrors only x, so the boss still drifts toward the
						// target's row while stepping back, with y weighed three times.
						Vector2 dir = move_target.position - transform.position;
						dir.x *= -1;
						dir.y *= 3f;
						dir = dir.normalized * monster.MoveSpeed;
						monster.moveHandler.offset_x = dir.x;
						monster.moveHandler.offset_y = dir.y;

						if ((move_target.position.x - transform.position.x) * monster.getDir() < 0f)
						{
							monster.moveHandler.needTurn = true;
						}

						// When the back-off timer runs out the boss rests for 0.5 to 1.5 s instead
						// of closing in again.
						moveAway_timer -= Time.deltaTime;
						if (moveAway_timer < 0f)
						{
							isMoveAway = false;
							m_state = GhostGeneral_State.Rest;
							m_state_timer = Random.Range(0.5f, 1.5f);
						}
					}
					else
					{
						Vector2 dir = move_target.position - transform.position;
						dir.y *= 4f;
						dir = dir.normalized * monster.MoveSpeed;
						monster.moveHandler.offset_x = dir.x;
						monster.moveHandler.offset_y = dir.y;

						if ((move_target.position.x - transform.position.x) * monster.getDir() < 0f)
						{
							monster.moveHandler.needTurn = true;
						}

						// Close in y, or more offset vertically than horizontally, ends the
						// approach: with a 5 in 10 chance a new point is picked, otherwise the
						// boss backs away for 0.5 to 1 s.
						if (y_distance < 2f || x_distance < y_distance2)
						{
							if (Random.Range(0, 10) < 5)
							{
								isNeedResetMoveP = true;
							}
							else
							{
								isMoveAway = true;
								moveAway_timer = Random.Range(0.5f, 1f);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Tries up to ten random grid points and takes the first that is more than 3 and less than
		/// the given maximum from the target, farther than the given minimum from the boss, and
		/// more offset in x than in y from the target.
		/// </summary>
		private Vector2 getSuitMoveP(Transform target, float away_2_target_max, float away_2_self_min)
		{
			Vector2 center_p = new Vector2((LB_corner.x + RT_corner.x) / 2f, (LB_corner.y + RT_corner.y) / 2);
			for (int i = 0; i < 10; i++)
			{
				int m_index = Random.Range(0, move_points_list.Count);
				Vector2 temp = move_points_list[m_index];
				float t_2_m = MyMath.DistanceYHalf(target.position, temp);
				float m_2_c = MyMath.DistanceYHalf(transform.position, temp);
				float x_distance = Mathf.Abs(target.position.x - temp.x);
				float y_difference = Mathf.Abs(target.position.y - temp.y);
				if (t_2_m < away_2_target_max && t_2_m > 3f && m_2_c > away_2_self_min && x_distance > y_difference)
				{
					return temp;
				}
			}
			// When no try qualifies, the middle of the area is used, so a point is returned even
			// with strict limits.
			Debug.Log("boss to center");
			return center_p;
		}

		float cast_shockwave_timer = 0f;
		float cast_shockwave_interval = 0f;
		Transform cast_shockwave_target = null;
		/// <summary>
		/// The four cast methods share one pattern: count down the cooldown, wait until the
		/// animation can attack, then draw random entries from the target list as many times as it
		/// has entries, with repeats possible, and use the first live one in range.
		/// </summary>
		void UpdateCastShockwave()
		{
			if (cast_shockwave_timer > 0f) { cast_shockwave_timer -= Time.deltaTime; return; }
			if (!monsterAnim.isCanAtk()) { return; }

			for (int i = 0; i < attack_target_list.Count; i++)
			{
				int m_index = Random.Range(0, attack_target_list.Count);
				Creature creature = attack_target_list[m_index];
				if (creature != null && creature.IsAlive)
				{
					float x_distance = Mathf.Abs(creature.transform.position.x - transform.position.x);
					float y_distance = Mathf.Abs(creature.transform.position.y - transform.position.y);
					// Shockwave range: 1.5 to 7 units in x and within 0.8 in y.
					if (x_distance > 1.5f && x_distance < 7f && y_distance < 0.8f)
					{
						// The next cooldown is the interval times a random 0.8 to 1.2, so with an
						// interval of 4 it lies between 3.2 and 4.8 s.
						cast_shockwave_timer = cast_shockwave_interval * Random.Range(0.8f, 1.2f);
						turnToTransform(creature.transform);
						monsterAnim.attack0();
						cast_shockwave_target = creature.transform;
						return;
					}
				}
			}
		}

		float cast_defence_timer = 0f;
		float cast_defence_interval = 0f;
		Transform cast_defence_target = null;
		bool isNeedDefenceAtkBack = false;
		/// <summary>
		/// Defence is the skill animation, used for targets 2 to 7 units away in x and within 1 in
		/// y.
		/// </summary>
		private void UpdateCastDefence()
		{
			if (cast_defence_timer > 0f) { cast_defence_timer -= Time.deltaTime; return; }
			if (!monsterAnim.isCanAtk()) { return; }

			for (int i = 0; i < attack_target_list.Count; i++)
			{
				int m_index = Random.Range(0, attack_target_list.Count);
				Creature creature = attack_target_list[m_index];
				if (creature != null && creature.IsAlive)
				{
					float x_distance = Mathf.Abs(creature.transform.position.x - transform.position.x);
					float y_distance = Mathf.Abs(creature.transform.position.y - transform.position.y);
					if (x_distance > 2f && x_distance < 7f && y_distance < 1f)
					{
						cast_defence_timer = cast_defence_interval * Random.Range(0.8f, 1.2f);
						turnToTransform(creature.transform);
						monsterAnim.skill();
						cast_defence_target = creature.transform;

						// Random.Range with ints excludes the upper bound, so 7 of the 10 values 0
						// to 9 arm the counterattack: a 70% chance.
						if (Random.Range(0, 10) < 7)
						{
							isNeedDefenceAtkBack = true;
						}
						else
						{
							isNeedDefenceAtkBack = false;
						}
						return;
					}
				}
			}
		}

		float cast_dash_timer = 0f;
		float cast_dash_interval = 0f;
		Transform cast_dash_target = null;
		Vector2 dash_dir;
		/// <summary>
		/// Dash is used for targets 4 to 10 units away in x and within 1 in y.
		/// </summary>
		private void UpdateCastDash()
		{
			if (cast_dash_timer > 0f) { cast_dash_timer -= Time.deltaTime; return; }
			if (!monsterAnim.isCanAtk()) { return; }

			for (int i = 0; i < attack_target_list.Count; i++)
			{
				int m_index = Random.Range(0, attack_target_list.Count);
				Creature creature = attack_target_list[m_index];
				if (creature != null && creature.IsAlive)
				{
					float x_distance = Mathf.Abs(creature.transform.position.x - transform.position.x);
					float y_distance = Mathf.Abs(creature.transform.position.y - transform.position.y);
					if (x_distance > 4f && x_distance < 10f && y_distance < 1f)
					{
						cast_dash_timer = cast_dash_interval * Random.Range(0.8f, 1.2f);
						turnToTransform(creature.transform);
						monsterAnim.attack3();
						cast_dash_target = creature.transform;
						// The dash direction is fixed when the dash starts and does not follow the
						// target afterwards.
						dash_dir = (Vector2)(creature.transform.position - transform.position);
						return;
					}
				}
			}
		}

		float cast_triple_atk_timer = 0f;
		float cast_triple_atk_interval = 0f;
		Transform cast_triple_atk_target = null;
		/// <summary>
		/// Triple attack is the short-range option: 1 to 3 units in x and within 0.7 in y.
		/// </summary>
		private void UpdateCastTripleAtk()
		{
			if (cast_triple_atk_timer > 0f) { cast_triple_atk_timer -= Time.deltaTime; return; }
			if (!monsterAnim.isCanAtk()) { return; }

			for (int i = 0; i < attack_target_list.Count; i++)
			{
				int m_index = Random.Range(0, attack_target_list.Count);
				Creature creature = attack_target_list[m_index];
				if (creature != null && creature.IsAlive)
				{
					float x_distance = Mathf.Abs(creature.transform.position.x - transform.position.x);
					float y_distance = Mathf.Abs(creature.transform.position.y - transform.position.y);
					if (x_distance > 1f && x_distance < 3f && y_distance < 0.7f)
					{
						cast_triple_atk_timer = cast_triple_atk_interval * Random.Range(0.8f, 1.2f);
						turnToTransform(creature.transform);
						monsterAnim.attack2();
						cast_triple_atk_target = creature.transform;
						return;
					}
				}
			}
		}

		float reset_target_list_timer = 0f;
		/// <summary>
		/// Rebuilds the attack list once per second from the live Creatures under the hero layer.
		/// </summary>
		private void UpdateAttackTargetList()
		{
			if (reset_target_list_timer > 0f) { reset_target_list_timer -= Time.deltaTime; return; }

			reset_target_list_timer = 1f;
			attack_target_list.Clear();
			for (int i = 0; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)
			{
				Creature creature = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i).GetComponent<Creature>();
				if (creature != null && creature.IsAlive)
				{
					attack_target_list.Add(creature);
				}
			}
		}

		/// <summary>
		/// Steers the boss while an attack animation plays by comparing the animator state hash
		/// with each attack's state path.
		/// </summary>
		private void UpdateAtkingMove()
		{
			// During the first half of the shockwave the boss keeps 3 to 4 units from its target,
			// closing in at half speed or backing away at 0.7 times speed; between those it keeps
			// its last offsets.
			if (monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack0") && monsterAnim.cur_stateInfo.normalizedTime < 0.5f)
			{
				if (cast_shockwave_target != null)
				{
					float distance = MyMath.DistanceYHalf(cast_shockwave_target.position, transform.position);
					if (distance > 4)
					{
						Vector2 dir = cast_shockwave_target.position - transform.position;
						dir.y *= 2f;
						dir = dir.normalized * monster.MoveSpeed * 0.5f;
						monster.moveHandler.offset_x = dir.x;
						monster.moveHandler.offset_y = dir.y;
					}
					else if (distance < 3)
					{
						// Backing away flips only x, so the boss keeps moving toward the target's
						// row.
						Vector2 dir = cast_shockwave_target.position - transform.position;
						dir.x *= -1;
						dir.y *= 2f;
						dir = dir.normalized * monster.MoveSpeed * 0.7f;
						monster.moveHandler.offset_x = dir.x;
						monster.moveHandler.offset_y = dir.y;
					}
					if ((cast_shockwave_target.position.x - transform.position.x) * monster.getDir() < 0f)
					{
						monster.moveHandler.needTurn = true;
					}
				}
			}
			else if (monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skill"))
			{
				// During the skill the boss keeps 2.7 to 3.5 units from the target at half speed
				// while taking less damage.
				if (cast_defence_target != null)
				{
					float distance = MyMath.DistanceYHalf(cast_defence_target.position, transform.position);
					if (distance > 3.5f)
					{
						Vector2 dir = cast_defence_target.position - transform.position;
						dir.y *= 2f;
						dir = dir.normalized * monster.MoveSpeed * 0.5f;
						monster.moveHandler.offset_x = dir.x;
						monster.moveHandler.offset_y = dir.y;
					}
					else if (distance < 2.7f)
					{
						Vector2 dir = cast_defence_target.position - transform.position;
						dir.x *= -1;
						dir.y *= 2f;
						dir = dir.normalized * monster.MoveSpeed * 0.5f;
						monster.moveHandler.offset_x = dir.x;
						monster.moveHandler.offset_y = dir.y;
					}

					if ((cast_defence_target.position.x - transform.position.x) * monster.getDir() < 0f)
					{
						monster.moveHandler.needTurn = true;
					}

					// With the counterattack armed, 60% to 80% through the skill, outside a
					// transition and within 3.5 units, the boss cross-fades into attack1 and
					// triggers that attack.
					if (isNeedDefenceAtkBack)
					{
						if (!monsterAnim.animator.IsInTransition(0) && monsterAnim.cur_stateInfo.normalizedTime > 0.6f && monsterAnim.cur_stateInfo.normalizedTime < 0.8f && distance < 3.5f)
						{
							monsterAnim.animator.CrossFade("attack1", 0.1f);
							monster.DoAttack("attack1", false);
						}
					}
				}
			}
			else if (monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack2") && monsterAnim.cur_stateInfo.normalizedTime < 0.5f)
			{
				// The triple attack keeps 2 to 3 units in its first half and does not turn.
				if (cast_triple_atk_target != null)
				{
					float distance = MyMath.DistanceYHalf(cast_triple_atk_target.position, transform.position);
					if (distance > 3)
					{
						Vector2 dir = cast_triple_atk_target.position - transform.position;
						dir.y *= 2f;
						dir = dir.normalized * monster.MoveSpeed * 0.5f;
						monster.moveHandler.offset_x = dir.x;
						monster.moveHandler.offset_y = dir.y;
					}
					else if (distance < 2)
					{
						Vector2 dir = cast_triple_atk_target.position - transform.position;
						dir.x *= -1;
						dir.y *= 2f;
						dir = dir.normalized * monster.MoveSpeed * 0.7f;
						monster.moveHandler.offset_x = dir.x;
						monster.moveHandler.offset_y = dir.y;
					}
				}
			}
			else if (monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.attack3"))
			{
				// The first 30% of the dash moves slowly along the fixed direction and turns to
				// face it.
				if (monsterAnim.cur_stateInfo.normalizedTime < 0.3f)
				{
					Vector2 dir = dash_dir;
					dir.y *= 2f;
					dir = dir.normalized * monster.MoveSpeed * 0.5f;
					// Horizontal movement stops once the boss is more than 1.5 beyond a corner and
					// still heading outward; the vertical part is kept.
					if (transform.position.x < LB_corner.x - 1.5f && dir.x < 0) { dir.x = 0; }
					else if (transform.position.x > RT_corner.x + 1.5f && dir.x > 0) { dir.x = 0; }
					monster.moveHandler.offset_x = dir.x;
					monster.moveHandler.offset_y = dir.y;
					if (dir.x * monster.getDir() < 0f)
					{
						monster.moveHandler.needTurn = true;
					}
				}
				else if (monsterAnim.cur_stateInfo.normalizedTime < 0.9f)
				{
					// From 30% to 90% the dash runs at 2.5 times move speed; after 90% nothing is
					// written here.
					Vector2 dir = dash_dir;
					dir.y *= 2f;
					dir = dir.normalized * monster.MoveSpeed * 2.5f;
					if (transform.position.x < LB_corner.x - 1.5f && dir.x < 0) { dir.x = 0; }
					else if (transform.position.x > RT_corner.x + 1.5f && dir.x > 0) { dir.x = 0; }
					monster.moveHandler.offset_x = dir.x;
					monster.moveHandler.offset_y = dir.y;
				}
			}
		}

		/// <summary>
		/// Opens a defence window between 22% and 80% of the skill animation: damage is halved and
		/// hits show the shield effect.
		/// </summary>
		private void UpdateCheckDefence()
		{
			if (monsterAnim.cur_stateInfo.fullPathHash == Animator.StringToHash("Base Layer.skill") && monsterAnim.cur_stateInfo.normalizedTime > 0.22f && monsterAnim.cur_stateInfo.normalizedTime < 0.8f)
			{
				m_bodyCollideDetector.special_beAtkEffect = "breakShield";
				monster.damage_factor = 0.5f;
			}
			else
			{
				// Outside the window both values are reset every frame, so a cut-off skill does
				// not leave the boss protected.
				m_bodyCollideDetector.special_beAtkEffect = string.Empty;
				monster.damage_factor = 1f;
			}
		}
		/// <summary>
		/// Turns the boss when the transform lies on the side opposite its facing.
		/// </summary>
		private void turnToTransform(Transform t)
		{
			if (monster.getDir() * (t.position.x - transform.position.x) < 0f)
			{
				monster.moveHandler.needTurn = true;
			}
		}
	}
}
