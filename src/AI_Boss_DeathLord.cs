/*
 * Runs a boss enemy as a state machine on the networked master client. After an intro of dialog
 * lines and a birth animation, Update waits until a hero comes near or the boss takes damage. From
 * then on it cycles between resting, choosing one of three attacks by weighted random draw, moving
 * toward a hero and carrying out the chosen attack. Per-attack cooldown timers tick every frame
 * and feed the weights, so an attack that has waited longer is likelier to be picked. Animation
 * event handlers end each attack and may chain follow-ups up to combo_max_times before forcing a
 * rest. Past a game round and HP threshold the boss enters Rampage, with higher combo chances and
 * shorter rests, and a coroutine plays the death sequence on each client.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
//===========================================================================
	public class AI_Boss_DeathLord : BossAI
	{
		// 个体
		private Monster monster;
		private BossDeathLordAnim monsterAnim;
		private DDSystem ddSystem;

		/// <summary>
		/// Current phase of the Update state machine. It stays Ready until a hero is within 12
		/// units horizontally or the boss has lost any HP.
		/// </summary>
		public DeathLordState m_state = DeathLordState.Ready;
		/// <summary>
		/// Seconds left in the Rest state. Update counts it down and calls ChoiceAttackMode once it
		/// is zero or below.
		/// </summary>
		private float m_rest_timer;

        /// <summary>
        /// Set by PaintingEnd; until then Update does nothing.
        /// </summary>
        private bool m_isStart = false;
        /// <summary>
        /// Latches once the monster is seen dead, so every later Update returns at once on every
        /// client.
        /// </summary>
        private bool isBossDIe = false;

        /// <summary>
        /// Rampage needs both this game round or a later one and HP at or below
        /// m_rampage_hp_percent of max; see IsCanRanpage.
        /// </summary>
        public int m_rampageGameRound = 2;
        private int m_rampage_hp_percent = 50;
        /// <summary>
        /// Multiplier on every randomly drawn rest time. Update sets it to 1 in Normal and to
        /// rampage_idle_time_rate (0.9) in Rampage, so enraged rests are a tenth shorter.
        /// </summary>
        private float idel_rate = 1;

        private Extra_DamageObject extraDamageObject;

		/// <summary>
		/// Minions tied to the boss: hidden for a solo player on Normal difficulty, given a birth
		/// animation when more than one player is present, and pointed at the hero who woke the
		/// boss.
		/// </summary>
		public List<GameObject> monster_list;
		private int player_num;

		public GameObject skull_bronzeGuard;
		public GameObject skull_mage_ice;
		public GameObject skull_mage_poison;
		public GameObject skull_mage_fire;
		public GameObject skull_soldier_sword;
		public GameObject solider_axe;

		/// <summary>
		/// Localized intro lines shown in order; NextStartDialog advances m_currentStartDialogIndex
		/// on each call.
		/// </summary>
		public List<DictionaryOfGameLanguageAndString> m_startDialog;
		int m_currentStartDialogIndex = 0;

		public List<DictionaryOfGameLanguageAndString> m_deadDialog;
		int m_currentDeadDialogIndex = 0;

		//============================================================
		// 大厅大月
		// 每次攻击
		private int do_attack0_percent = 50;  		//攻击0概率 气波
		private int do_attack1_percent = 40;  		//攻击1概率 扫
		private int do_attack2_percent = 40;  		//攻击2概率 飞镖
		/// <summary>
		/// Copied into attackTimer after each attack. In Rampage that timer only runs down while
		/// the boss is neither attacking nor moving, and it forces a rest when it runs out.
		/// </summary>
		private float attackTime = 3;  		//攻击间隔
		/// <summary>
		/// Seconds between re-rolls of attackMode in ChoiceAttackMode. Start scales it by the CD
		/// setting, and on Nightmare by a further 0.7.
		/// </summary>
		private float choice_attack_time = 4.0f;
		// 攻击0
		private float attack0_interval = 7;  		//攻击0间隔
		/// <summary>
		/// Countdown to re-picking move_target in NormalMove, redrawn between 1 and 2 seconds each
		/// time.
		/// </summary>
		private float reset_move_target_timer;
		private Transform move_target;
		/// <summary>
		/// Speed passed to MyAI.moveToTargetYPreferred. Attack0 and Attack1 lower it to
		/// attack0_move_speed, and EndAttack0 and EndAttack1 restore the monster's MoveSpeed.
		/// </summary>
		private float move_speed;
		private int combo_attack0_percent = 35; //连击概率
		private float attack0_move_speed = 3.0f;
		// 攻击1
		private float blockMove_timer;
		/// <summary>
		/// Detour vector used while block-moving. UpdateBlockMove recomputes it every 0.6 seconds
		/// and reuses it in between.
		/// </summary>
		private Vector2 blockMove_moveDiff = new Vector2();
		//目标方向 横向 方向没有变的时候 会继续
		private DIR blockMove_target_dir_in_y;
		private DIR blockMove_target_dir_in_x;
		//速度方向分转的时间
		private float blockMove_moveDiffTimer = 0;
		// 移动方式
		protected MonsterMoveType m_moveType;

		/// <summary>
		/// Attack chosen by ChoiceAttackMode, a combo in an End handler or BeAttackedManyTimes.
		/// Attack() dispatches on it in every Normal or Rampage frame.
		/// </summary>
		AttackMode attackMode;
		private float attackTimer;

		/// <summary>
		/// Hero the current dash or throw aims at. Other clients also receive it through
		/// OnEventSetAttackTarget.
		/// </summary>
		private Transform attackTraget; //攻击目标

		private float choice_attack_timer;


		/// <summary>
		/// Per-attack cooldowns. Each counts down every master frame, an attack may fire only when
		/// its timer is at or below zero, and firing resets it to that attack's interval.
		/// </summary>
		private float attack0_timer;
		private float attack1_move_max_angle = 40;  		//攻击1转弯最大角度
		private float attack1_move_speed = 25;  		//速度
		/// <summary>
		/// Dash velocity for Attack1. StartAtttack1Move sets it, and Attack1Move steers and slows
		/// it.
		/// </summary>
		private Vector3 speed_vec = new Vector3();  	//速度

		/// <summary>
		/// True while the Attack1 dash drives movement. It is cleared once the slow-down started by
		/// EndAttack1Move has run out.
		/// </summary>
		private bool isAttackMove;
		private float attackMoveSpeedDownTimer;
		/// <summary>
		/// Amount per second by which Attack1Move bends speed_vec.y toward the target before
		/// renormalising.
		/// </summary>
		private float y_a = 7;

		private float attack1_timer;
		private float attackMoveSpeedDownTime = 0.1f;  		//攻击变速时间
		private float attack2_timer;


		/// <summary>
		/// Follow-up attacks chained so far. The End handlers stop chaining at combo_max_times and
		/// reset the counter to zero when they force a rest.
		/// </summary>
		private int combo_times_counter;
		private int combo_attack1_percent = 35; // 连击概率
		private float attack1_interval = 8;  		//攻击1间隔
		private float attack1_move_time = 0.5f; // 朝向方向的移动时间
		private float attack1_move_timer = 0;

		//攻击2
		private float attack2_interval = 8;

		/// <summary>
		/// Cap in degrees, above or below the horizontal, on the flight angle BornReapHook writes
		/// to fly_angle.
		/// </summary>
		private float attack2_max_angle = 25;
		private int combo_attack2_percent = 35; // 连击概率

		enum AttackMode
		{
			Attack0,
			Attack1,
			Attack2,
		}

		//============================================================
		// 地狱大月
		private int rampage_combo_attack0_percent = 80; //连击概率
		private int rampage_combo_attack2_percent = 60; //连击概率
		private int rampage_combo_attack1_percent = 80; // 连击概率
		private float rampage_idle_time_rate = 0.9f;
		/// <summary>
		/// With 3, a chain is at most the first attack plus three follow-ups, since the counter
		/// goes 1, 2, 3 and then forces a rest.
		/// </summary>
		private int combo_max_times = 3;

		/// <summary>
		/// Attack1_Move is entered whenever the Attack1 animation plays, so dash steering runs
		/// instead of normal target selection.
		/// </summary>
		public enum DeathLordState
		{
			Ready,
			Rest,
			Normal,
			Rampage,
			Attack1_Move,
		}

		protected enum MonsterMoveType
		{
			BlockMove,
			Normal,
		}

		string NextStartDialog()
		{
			// Returns the current line in the game's language and advances the index. Callers
			// check IsEndStartDialog first, because an index past the list end makes the List
			// indexer throw.
			return m_startDialog[m_currentStartDialogIndex++][GameSettingMgr.singleton.language];
		}

		bool IsEndStartDialog()
		{
			// Also true for an empty list, so an intro with no lines goes straight on to the birth
			// animation.
			if ( m_currentStartDialogIndex >= m_startDialog.Count )
			{
				return true;
			}
			return false;
		}

		string NextDeadDialog()
		{
			return m_deadDialog[m_currentDeadDialogIndex++][GameSettingMgr.singleton.language];
		}

		bool IsEndDeadDialog()
		{
			if ( m_currentDeadDialogIndex >= m_deadDialog.Count )
			{
				return true;
			}
			return false;
		}

		//============================================================
		// override
		// 大厅大月入口
		protected override void Start()
		{
			base.Start();

			// Expects a scene object named system that carries a DDSystem.
			ddSystem = GameObject.Find( "system" ).GetComponent<DDSystem>();
			monster = GetComponent<Monster>();
			monsterAnim = GetComponent<BossDeathLordAnim>();

			// The boss stays inactive until BeforeBossPainting or StopPainting calls born.
			monsterAnim.unactivated();

			extraDamageObject = GetComponent<Extra_DamageObject>();

			move_speed = monster.MoveSpeed;
			player_num = ddSystem.heros.Count;
			// Solo games on Normal difficulty face the boss without its minions.
			if ( player_num == 1 && GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Normal )
			{
				foreach ( GameObject go in monster_list )
				{
					go.SetActive( false );
				}
			}

			// Example: a CD_Interval of 0.5 turns the 7 second Attack0 cooldown into 3.5 seconds.
			attack0_interval *= GameSettingMgr.singleton.CD_Interval;
			attack1_interval *= GameSettingMgr.singleton.CD_Interval;
			attack2_interval *= GameSettingMgr.singleton.CD_Interval;

			choice_attack_time *= GameSettingMgr.singleton.CD_Interval;

			// With three or more players, Attack2 takes the rampage weight of 60 instead of 40.
			if ( player_num >= 3 )
			{
				do_attack2_percent = rampage_combo_attack2_percent;
			}

			// Nightmare cuts the Attack0, Attack1 and Attack2 cooldowns by 10, 20 and 50 percent.
			// It also raises the Attack2 weight, shortens the re-roll time and sets the boomerang
			// turn_timer to 5.
			if ( GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare )
			{
				attack0_interval = attack0_interval * 0.9f;
				attack1_interval = attack1_interval * 0.8f;
				attack2_interval = attack2_interval * 0.5f;
				do_attack2_percent = rampage_combo_attack2_percent;
				choice_attack_time = choice_attack_time * 0.7f;
				GetComponent<Extra_DamageObject>().extra_damageObject.GetComponent<DeathLordBoomerang>().turn_timer = 5;
			}
		}

		public override void StartAnim()
		{
			base.StartAnim();
			// Started by name so that StopPainting can cancel it with StopCoroutine using the same
			// string.
			this.StartCoroutine( "BeforeBossPainting" );
		}

		IEnumerator BeforeBossPainting()
		{
			monsterAnim.EventPainting();
			yield return new WaitForSeconds( 1.5f );

			// Each line stays up for 4 seconds, so three lines take 12 seconds after the 1.5
			// second painting pause.
			while ( !IsEndStartDialog() )
			{
				monsterAnim.Talking();
				monster.Talking( NextStartDialog(), true );
				yield return new WaitForSeconds( 4.0f );
			}

			if ( null != monster.dialogBox )
			{
				monster.dialogBox.HideDialog();
			}
			
			yield return new WaitForSeconds( 0.3f );
			monsterAnim.born();
			yield return new WaitForSeconds( 0.2f );

			ddSystem.camCtrl.Shake( 0.5f, 0.05f );
			ddSystem.joystickCtrl.SoftShakeJoystick( 0.5f );

			// Minions get their birth animation only when more than one player is present.
			if ( player_num > 1 )
			{
				foreach ( GameObject go in monster_list )
				{
					go.GetComponent<MonsterAnim>().born();
				}
			}
		}

		public override void StopPainting()
		{
			base.StopPainting();
			// Skips the intro. Birth and camera shake are forced only if the coroutine had not
			// reached them yet, so they are not repeated.
			this.StopCoroutine( "BeforeBossPainting" );

			monster.EndTalking();
			if ( !monsterAnim.IsHadBorn() )
			{
				monsterAnim.born();
				ddSystem.camCtrl.Shake( 0.5f, 0.05f );
				ddSystem.joystickCtrl.SoftShakeJoystick( 0.5f );
			}

			// Runs even if BeforeBossPainting had already born the minions.
			if ( player_num > 1 )
			{
				foreach ( GameObject go in monster_list )
				{
					go.GetComponent<MonsterAnim>().born();
				}
			}
		}

		[DoNotRename]
		public override void PaintingEnd()
		{
			base.PaintingEnd();
			// Unlocks Update; before this the AI does nothing.
			m_isStart = true;
		}

		IEnumerator MonsterDead()
		{
			// 播放死亡前的动画
			monster.GetComponent<Animator>().Play( "beAttackedA", 0, 0 );
			
			monsterAnim.SetIntParament( "isDead", 3 );

			BossStageCtrl bossStageCtrl = GameObject.Find( "BossStageCtrl" ).GetComponent<BossStageCtrl>();

			// The chest spawns at the boss, clamped to x in [-8.5, 17.5] and y in [-2, 2.5]. A
			// boss at (20, -3) drops it at (17.5, -2).
			Vector3 chest_p = transform.position;
			if ( chest_p.x < -8.5f )
			{
				chest_p.x = -8.5f;
			}
			if ( chest_p.x > 17.5f )
			{
				chest_p.x = 17.5f;
			}
			if ( chest_p.y > 2.5f )
			{
				chest_p.y = 2.5f;
			}
			if ( chest_p.y < -2.0f )
			{
				chest_p.y = -2.0f;
			}

			bossStageCtrl.born_gold_chest_pos.position = chest_p;
			// Freezes the AI of every active minion so they stand still during the death dialog.
			for ( int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; ++i )
			{
				Transform trans = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild( i );
				if ( null != trans && trans.gameObject.activeInHierarchy )
				{
					Monster m = trans.GetComponent<Monster>();
					if ( null != m && m.m_isBoss == false )
					{
						m.GetComponent<MonsterAI>().enabled = false;
					}
				}
			}

			yield return new WaitForSeconds( 1.0f );

			while ( !IsEndDeadDialog() )
			{
				monster.Talking( NextDeadDialog(), true );
				yield return new WaitForSeconds( 4.0f );
			}
			
			monster.EndTalking();

			for ( int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; ++i )
			{
				Transform trans = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild( i );
				if ( null != trans && trans.gameObject.activeInHierarchy )
				{
					Monster m = trans.GetComponent<Monster>();
					if ( null != m && m.m_isBoss == false )
					{
						// Each remaining active minion is killed and knocked away from the boss:
						// one to the left of the boss gets vec.x -1, one to the right gets +1.
						m.IsAlive = false;

						Vector3 vec = Vector3.zero;
						if ( transform.localPosition.x > m.transform.localPosition.x )
						{
							vec.x = -1;
						}
						else
						{
							vec.x = 1;
						}
						m.HardValueHandle( 2, 0, vec, 0.5f, 10, 0.8f );
						m.gameObject.BroadcastMessage( "CreatureBeAttacked", vec.x, SendMessageOptions.DontRequireReceiver );
					}
				}
			}

			yield return new WaitForSeconds( 0.5f );
			monsterAnim.die();

			monster.SoulDrop();
		}

		public override void BossDie()
		{
			base.BossDie();

			Debug.Log( "BossDie" );

			// Every client runs the base behaviour, but only the master client resets the minions.
			if ( PhotonNetwork.isMasterClient == false )
			{
				return;
			}

			// 除了boss之外的怪物复位
			for ( int i = 0; i < ddSystem.stageCtrl.cur_stage.monster_layer.childCount; ++i )
			{
				// Unlike MonsterDead, this loop does not check activeInHierarchy; every non-boss
				// monster gets idle with its AI disabled.
				Transform trans = ddSystem.stageCtrl.cur_stage.monster_layer.GetChild( i );
				if ( null != trans )
				{
					Monster m = trans.GetComponent<Monster>();
					if ( null != m && m.m_isBoss == false )
					{
						m.GetComponent<MonsterAI>().enabled = false;
						m.GetComponent<MonsterAnim>().idle();
					}
				}
			}
		}


		/// <summary>
		/// Invoked as an RPC, so each client plays the death sequence locally.
		/// </summary>
		[PunRPC]
		protected override void OnEventBossDieOnLocal()
		{
			base.OnEventBossDieOnLocal();
			this.StartCoroutine( this.MonsterDead() );
		}

		// ai机制
		private void DiscoverTarget(Transform target)
		{
			// Hands the target to every active minion; null or inactive entries are skipped.
			foreach ( GameObject m in monster_list )
			{
				if ( null != m && m.activeInHierarchy )
				{
					MonsterAI a = m.GetComponent<MonsterAI>();
					a.setAttackTarget( target );
				}
			}
		}

	    private void Update()
	    {
	        // Returns early until the network view is active, the intro has ended and the boss is
	        // alive. Once death has been seen, every later frame stops at the isBossDIe check.
	        if ( photonView.isActived == false )
	        {
	            return;
	        }

	        if ( m_isStart == false )
	        {
	            return;
	        }

	        if ( isBossDIe )
	        {
	            return;
	        }
	        
	        if ( monster.IsAlive == false )
	        {
	            isBossDIe = true;
	        }

	        // Only the master client runs the timers and the state machine below.
	        if ( PhotonNetwork.isMasterClient == false )
	        {
	            return;
	        }

			// Cooldowns tick even while the boss is staggered, because the stagger check comes
			// after them.
			attack0_timer -= Time.deltaTime;
			attack1_timer -= Time.deltaTime;
			attack2_timer -= Time.deltaTime;

			if ( monsterAnim.isBeAttacked() || monsterAnim.isBeKnockedDown() )
			{
				return;
			}

			// An Attack1 animation in progress overrides whatever state was set, so the dash
			// steering always runs during it.
			if(monsterAnim.IsDoingAttack1())
			{
				m_state = DeathLordState.Attack1_Move;
			}

			if ( m_state == DeathLordState.Ready )
			{
				// Wakes when any hero is within 12 units horizontally. Independently, lost HP
				// wakes it with the first hero in the list as the minions' target.
				foreach ( Hero hero in ddSystem.heros )
				{
					if ( Mathf.Abs( hero.transform.position.x - transform.position.x ) < 12.0f )
					{
						m_state = DeathLordState.Rest;
						DiscoverTarget( hero.transform );
						break;
					}
				}

				if ( monster.propertiesInspector.CurrentHp < monster.propertiesInspector.maxHp )
				{
					DiscoverTarget( ddSystem.heros[ 0 ].transform );
					m_state = DeathLordState.Rest;
				}
			}
			else if ( m_state == DeathLordState.Rest )
			{
				// Plays idle until the rest timer runs out, then picks an attack. ChoiceAttackMode
				// moves the state to Normal or Rampage whenever a move target exists.
				monsterAnim.idle();
				if ( m_rest_timer > 0 )
				{
					m_rest_timer -= Time.deltaTime;
				}
				else
				{	
					attackTimer = attackTime;
					ChoiceAttackMode();
				}
			}
			else if ( m_state == DeathLordState.Normal )
			{
				idel_rate = 1.0f;
				ChoiceAttackMode();
				NormalMove();
				Attack();
			}
			else if(m_state == DeathLordState.Attack1_Move)
			{
				// After the Attack1 animation and any transition finish, the boss waits
				// attack1_move_time (0.5 s) before resting 0.5 to 1 second times idel_rate. While
				// the animation runs, the wait restarts and the dash moves.
				if( !monsterAnim.IsDoingAttack1() && !monsterAnim.animator.IsInTransition( 0 ) )
				{
					attack1_move_timer -= Time.deltaTime;
					if( attack1_move_timer < 0 )
					{
						m_state = DeathLordState.Rest;
						m_rest_timer = Random.Range( 0.5f, 1.0f ) * idel_rate;
					}
				}
				else
				{
					attack1_move_timer = attack1_move_time;
					Attack1Move();
				}
			}
			else if ( m_state == DeathLordState.Rampage )
			{
				// In Rampage, attackTimer counts down only while the boss is idle and still. After
				// attackTime (3 s) of that it rests.
				idel_rate = rampage_idle_time_rate;
				if ( !monsterAnim.isAttacking() && !monsterAnim.IsMoving() )
				{
					attackTimer -= Time.deltaTime;
					if ( attackTimer <= 0 )
					{
						m_state = DeathLordState.Rest;
						m_rest_timer = Random.Range( 0.5f, 1.0f ) * idel_rate;
					}
				}
				
				ChoiceAttackMode();
				NormalMove();
				Attack();
			}
		}

		private void NormalMove()
		{	
			// The target is re-picked when the timer expires or none is held. A dead target is
			// dropped, no target takes the nearest hero, and a live target may be swapped for a
			// random hero found within 8 units.
			reset_move_target_timer -= Time.deltaTime;
			if ( reset_move_target_timer < 0 || move_target == null )
			{
				if ( reset_move_target_timer < 0 && move_target != null )
				{
					Creature c = move_target.GetComponent<Creature>();
					if ( c != null && c.IsAlive == false )
					{
						move_target = null;
					}
				}
				reset_move_target_timer = Random.Range( 1f, 2f );

				if ( move_target == null )
				{
					move_target = MyAI.getNearestTransform( ddSystem.stageCtrl.cur_stage.hero_layer, transform );
				}
				else
				{
					Transform trans_temp = MyAI.getRandomTransformDiscovered( ddSystem.stageCtrl.cur_stage.hero_layer, transform, 8.0f );
					if ( trans_temp != null )
					{
						move_target = trans_temp;
					}
				}
			}

			if ( move_target == null )
			{
				return;
			}

			// 动画事件时间点不太准
			if ( monsterAnim.IsDoingAttack1() && monsterAnim.cur_stateInfo.normalizedTime > 0.4f )
			{
				return;
			}
			if ( monsterAnim.IsDoingAttack0() && monsterAnim.cur_stateInfo.normalizedTime > 0.5f )
			{
				return;
			}
			if( monsterAnim.IsDoingAttack2() && monsterAnim.cur_stateInfo.normalizedTime > 0.6f )
			{
				return;
			}

			if ( m_moveType == MonsterMoveType.Normal )
			{
				MoveToTargetYPredered();
			}
			else if ( m_moveType == MonsterMoveType.BlockMove )
			{
				UpdateBlockMove();
			}

			// Hitting an obstacle switches to block movement for 2 seconds. beginBlockMove ignores
			// the call if that mode is already on.
			if ( monster.moveHandler.isBlock() )
			{
				beginBlockMove( 2.0f );
			}
		}
	
		#region MoveToTarget

		private void MoveToTargetYPredered()
		{
			// Aims 3 units short of the target on the boss's side. A hero at x 10 with the boss at
			// x 4 gives an aim point at x 7.
			Vector3 move_target_pos = move_target.position;
			Vector3 diff = move_target.position - transform.position;
			if ( diff.x > 0 )
			{
				move_target_pos.x = move_target_pos.x - 3;
			}
			else
			{
				move_target_pos.x = move_target_pos.x + 3;
			}

			float dis = MyMath.Distance(move_target_pos,transform.position);
			// During an attack the boss keeps sliding toward the aim point without starting the
			// move animation.
			if( monsterAnim.isAttacking() )
			{
				Vector2 moveDiff = MyAI.moveToTargetYPreferred(move_target_pos, transform.position, move_speed);
				monster.moveHandler.offset_x = moveDiff.x;
				monster.moveHandler.offset_y = moveDiff.y;

				if ( diff.x * monster.getDir() < 0 )
				{
					monster.moveHandler.needTurn = true;
				}
			}
			else
			{
				// Arriving within 0.5 units ends the approach. The boss takes a short rest, drops
				// the target and clears all cooldowns, so the next choice has every attack ready.
				if ( dis < 0.5f )
				{
					m_state = DeathLordState.Rest;
					m_rest_timer = Random.Range( 0.4f, 0.8f ) * idel_rate;
					move_target = null;
					attack0_timer = 0;
					attack1_timer = 0;
					attack2_timer = 0;
					return;
				}

				// Offsets are written only once move() reports the move animation as playing.
				bool bIsMoveAnimPlay = monsterAnim.move();
				if ( bIsMoveAnimPlay )
				{
					Vector2 moveDiff = MyAI.moveToTargetYPreferred( move_target_pos, transform.position, move_speed);
					monster.moveHandler.offset_x = moveDiff.x;
					monster.moveHandler.offset_y = moveDiff.y;

					if ( diff.x * monster.getDir() < 0 )
					{
						monster.moveHandler.needTurn = true;
					}
				}
			}

		}
		#endregion

		// BlockMove机制
		//阻挡了要处理的事情
		protected void beginBlockMove( float time )
		{
			// Needs a target and is ignored while already block-moving, so repeated blocks do not
			// extend the timer.
			if ( move_target == null || m_moveType == MonsterMoveType.BlockMove )
			{
				return;
			}
			blockMove_timer = time;
			m_moveType = MonsterMoveType.BlockMove;
			// The direction fields record which side the target was on at the moment of blocking.
			if ( move_target.position.y > transform.position.y )
			{
				blockMove_target_dir_in_y = DIR.UP;
			}
			else
			{
				blockMove_target_dir_in_y = DIR.DOWN;
			}

			if ( move_target.position.x > transform.position.x )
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
			// When the timer expires the mode flips back to Normal, but this frame still finishes
			// the block move.
			blockMove_timer -= Time.deltaTime;
			if ( blockMove_timer < 0 )
			{
				m_moveType = MonsterMoveType.Normal;
			}

			bool bIsMoveAnimPlay = monsterAnim.move();
			if ( bIsMoveAnimPlay )
			{
				blockMove_moveDiffTimer -= Time.deltaTime;
				Vector3 move_target_pos = move_target.position;
				float diff_target_x = move_target_pos.x - transform.position.x;
				float dis = MyMath.Distance(move_target_pos,transform.position);

				// A new heading is picked every 0.6 seconds. With getDir() 1 and the left side
				// blocked, x is +3.5; with the right side blocked, x is -3.5. With no side blocked
				// it heads straight for the target and leaves block mode within 0.8 units.
				if ( blockMove_moveDiffTimer < 0 )
				{
					blockMove_moveDiffTimer = 0.6f;

					blockMove_moveDiff = Vector2.zero;
					if ( ( !monster.moveHandler.canLeft && monster.getDir() > 0 )
					     || !monster.moveHandler.canRight && monster.getDir() < 0 )
					{
						blockMove_moveDiff.x = 3.5f * monster.getDir();
						blockMove_moveDiff.y = move_target.position.y - transform.position.y;
					}
					else if ( !monster.moveHandler.canLeft || !monster.moveHandler.canRight )
					{
						blockMove_moveDiff.x = -3.5f * monster.getDir();
						blockMove_moveDiff.y = move_target.position.y - transform.position.y;
					}
					else
					{
						blockMove_moveDiff.x = move_target.position.x - transform.position.x;
						blockMove_moveDiff.y = move_target.position.y - transform.position.y;
						if( dis<0.8f)
						{
							m_moveType = MonsterMoveType.Normal;
						}
					}
					// The vertical part is tripled before normalising, so detours lean toward y.
					// The result has length MoveSpeed, or zero if the difference was zero.
					blockMove_moveDiff.y *= 3.0f;
					blockMove_moveDiff = blockMove_moveDiff.normalized * monster.MoveSpeed;
				}

				monster.moveHandler.offset_x = blockMove_moveDiff.x;
				monster.moveHandler.offset_y = blockMove_moveDiff.y;

				if ( diff_target_x * monster.getDir() < 0 )
				{
					monster.moveHandler.needTurn = true;
				}
			}
		}

		bool IsCanRanpage()
		{
			// Example: with maxHp 1000 and the 50 percent threshold, rampage starts at 500 HP or
			// lower, from game round 2 on.
			if ( ddSystem.gameDataMgr.GetGameRound() >= m_rampageGameRound )
			{
				if ( monster.propertiesInspector.CurrentHp <= monster.propertiesInspector.maxHp * m_rampage_hp_percent / 100 )
				{
					return true;
				}
			}
			return false;
		}

		// 总体

		//选择攻击方式
		private void ChoiceAttackMode()
		{
			// Ensures a move target exists. An attack target that has died is replaced by the
			// nearest hero.
			if ( move_target == null )
			{
				move_target = MyAI.getNearestTransform( ddSystem.stageCtrl.cur_stage.hero_layer, transform );
			}

			if ( attackTraget != null )
			{
				if ( attackTraget.GetComponent<Creature>().IsAlive == false )
				{
					attackTraget = MyAI.getNearestTransform( ddSystem.stageCtrl.cur_stage.hero_layer, transform );
				}
			}

			if ( move_target == null )
			{
				return;
			}

			// The state is set to Rampage or Normal on every call, before the re-roll timer check;
			// this is how Rest hands over.
			if ( IsCanRanpage() )
			{
				m_state = DeathLordState.Rampage;
			}
			else
			{
				m_state = DeathLordState.Normal;
			}

			// attackMode is re-rolled only once every choice_attack_time seconds.
			if ( choice_attack_timer > 0 )
			{
				choice_attack_timer -= Time.deltaTime;
				return;
			}
			choice_attack_timer = choice_attack_time;

			Vector3 direction_vec = move_target.position;
			float dis = MyMath.Distance( direction_vec, transform.position );

			HeroAnim heroAnim = move_target.GetComponent<HeroAnim>();

			//计算选择攻击0概率
			int do_attack0_v = 0;
			// Each weight is the base percent times the seconds since that attack was last used,
			// capped at its interval once ready. Attack0 used 3 s ago with a 7 s interval (timer
			// 4) weighs 50 × 3 = 150; when ready it weighs 350.
			if ( attack0_timer < 0 )
			{
				do_attack0_v = ( int )( ( do_attack0_percent ) * ( attack0_interval ) );
			}
			else
			{
				do_attack0_v = ( int )( ( do_attack0_percent ) * ( attack0_interval - attack0_timer ) );
			}

			//计算选择攻击1概率
			int do_attack1_v = 0;
			if ( attack1_timer < 0 )
			{
				do_attack1_v = ( int )( ( do_attack1_percent ) * ( attack1_interval ) );
			}
			else
			{
				do_attack1_v = ( int )( ( do_attack1_percent ) * ( attack1_interval - attack1_timer ) );
			}

			//计算选择攻击2概率
			int do_attack2_v = 0;
			if ( attack2_timer < 0 )
			{
				do_attack2_v = ( int )( ( do_attack2_percent ) * ( attack2_interval ) );
			}
			else
			{
				do_attack2_v = ( int )( ( do_attack2_percent ) * ( attack2_interval - attack2_timer ) );
			}
			// A hero attacking from more than 5 units away quadruples the Attack1 weight.
			if ( dis > 5 && null != heroAnim && heroAnim.isAttacking() )
			{
				attackMode = AttackMode.Attack1;
				do_attack1_v = do_attack1_v * 4;
			}

			int all = do_attack0_v + do_attack1_v + do_attack2_v;
			// The draw in [0, all) picks by cumulative weight. With weights 350, 320 and 320, a
			// draw of 400 lands in the Attack1 band from 350 to 670.
			int k = Random.Range( 0, all );
			if ( k < do_attack0_v )
			{
				attackMode = AttackMode.Attack0;
			}
			else if ( k < do_attack0_v + do_attack1_v )
			{
				attackMode = AttackMode.Attack1;
			}
			else
			{
				attackMode = AttackMode.Attack2;
			}
		}


		//攻击处理
		private void Attack()	
		{
			// Each attack method returns without acting while its own cooldown runs.
			switch ( attackMode )
			{
				case AttackMode.Attack0:
					Attack0();
					break;
				case AttackMode.Attack1:
					Attack1();
					break;
				case AttackMode.Attack2:
					Attack2();
					break;
			}
		}
//============================================================================

		private bool Attack0()
		{
			// Returns true only when the animation was started. It needs the cooldown to be over
			// and a living hero within 4 units horizontally and 1.5 vertically; the first such
			// hero decides whether the boss turns.
			if ( attack0_timer > 0 )
			{
				return false;
			}
			bool b = false;
			bool isChangeDir = false;

			foreach ( Hero h in ddSystem.heros )
			{
				if ( h.IsAlive == false )
				{
					continue;
				}

				Vector3 trgetPos = h.transform.position;
				float diffx = trgetPos.x - transform.position.x;
				float diffy = trgetPos.y - transform.position.y;

				float _diffx = Mathf.Abs( diffx );
				float _diffy = Mathf.Abs( diffy );

				if ( _diffx < 4 && _diffy <= 1.5f )
				{
					b = true;
					if ( diffx * monster.getDir() < 0 && !monsterAnim.isAttacking() )
					{
						isChangeDir = true;
					}
					break;
				}
			}

			if ( b )
			{
				if ( !monsterAnim.isAttacking() )
				{
					monsterAnim.attack0();

					if ( isChangeDir )
					{
						monster.changeDir( -monster.getDir() );
					}

					attack0_timer = attack0_interval;
					move_speed = attack0_move_speed;

					return true;
				}
			}
			else
			{
				// With no hero in range, the re-roll wait shrinks by 0.5 s so another attack is
				// picked sooner.
				choice_attack_timer -= 0.5f;
			}
			return false;
		}

		private void Attack0Move()
		{
			if ( !PhotonNetwork.isMasterClient )
			{
				return;
			}

			if ( move_target == null )
			{
				move_target = MyAI.getNearestTransform( ddSystem.stageCtrl.cur_stage.hero_layer, transform );
			}

			// Acts only in the first 45 percent of the attack animation: the boss faces the target
			// and steps at attack0_move_speed. x is applied only beyond 3 units, and within 0.6
			// units the vector is reversed, so y moves away.
			if ( monsterAnim.isAttacking() &&  monsterAnim.cur_stateInfo.normalizedTime < 0.45f )
			{
				Vector3 target_pos = move_target.position;
				float diffx = target_pos.x - transform.position.x;
				float adiffx = Mathf.Abs( diffx );

				if ( diffx * monster.getDir() < 0 )
				{
					monster.changeDir( -monster.getDir() );
				}

				Vector3 mposShift = target_pos - transform.position;
				mposShift = mposShift.normalized * attack0_move_speed;

				if ( adiffx < 3 )
				{
					if ( adiffx <= 0.6f )
					{
						mposShift *= -1;
					}
				}
				else
				{
					monster.moveHandler.offset_x = mposShift.x;
				}
				monster.moveHandler.offset_y = mposShift.y;
			}
		}

		[DoNotRename]
		private void EndAttack0()
		{
			if ( !PhotonNetwork.isMasterClient )
			{
				return;
			}
			// Restores speed and state. With combo_attack0_percent (80 in rampage) and combo
			// budget left, it chains another attack: Attack0 first with its cooldown cleared, else
			// Attack1 or Attack2 drawn by base weights.
			m_moveType = MonsterMoveType.Normal;
			int k = Random.Range( 0, 100 );
			int t = combo_attack0_percent;
			attackTimer = attackTime;
			move_speed = monster.MoveSpeed;
			m_state = DeathLordState.Normal;
			if ( IsCanRanpage() )
			{
				m_state = DeathLordState.Rampage;
				t = rampage_combo_attack0_percent;
			}
			if ( k < t && combo_times_counter < combo_max_times )
			{
				combo_times_counter++;
				attack0_timer = 0;
				if ( Attack0() )
				{
					attackMode = AttackMode.Attack0;
				}
				else
				{
					int m = Random.Range( 0, do_attack1_percent + do_attack2_percent );
					if ( m < do_attack1_percent )
					{
						attack1_timer = 0;
						attackMode = AttackMode.Attack1;
					}
					else
					{
						attack2_timer = 0;
						attackMode = AttackMode.Attack2;
					}
				}
				choice_attack_timer = choice_attack_time;
			}
			else
			{
				// With the budget spent, the boss rests 1 to 2 seconds and the counter resets.
				// Otherwise there is a 30 percent chance of the same rest, and the counter keeps
				// its value.
				if ( combo_times_counter >= combo_max_times )
				{
					m_state = DeathLordState.Rest;
					combo_times_counter = 0;
					m_rest_timer = Random.Range( 1f, 2f ) * idel_rate;
					return;
				}
				if ( Random.Range( 0, 100 ) < 30 )
				{
					m_state = DeathLordState.Rest;
					m_rest_timer = Random.Range( 1f, 2f ) * idel_rate;
				}
			}
		}

//============================================================================

		private void Attack1()
		{
			if ( attack1_timer > 0 )
			{
				return;
			}

			DoAttack1();
		}

		private void DoAttack1()
		{
			// Candidates are living heroes within 10 units horizontally that are either within 1
			// unit on both axes or inside the cone where the vertical gap is under half the
			// horizontal. A hero 6 across and 2 up qualifies (2 < 3); one 6 across and 4 up does
			// not.
			List<Hero> attackHeroList = new List<Hero>();

			foreach ( Hero h in ddSystem.heros )
			{
				if ( h.IsAlive == false )
				{
					continue;
				}

				Vector3 target_pos = h.transform.position;
				float diffx = target_pos.x - transform.position.x;
				float diffy = target_pos.y - transform.position.y;

				float adiffx = Mathf.Abs( diffx );
				float adiffy = Mathf.Abs( diffy );
				if ( adiffx < 10 )
				{
					if ( ( adiffx < 1 && adiffy < 1 ) || adiffy < 0.5f * adiffx )
					{
						attackHeroList.Add( h );
					}
				}
			}

			if ( attackHeroList.Count > 0 )
			{
				int k = Random.Range( 0, attackHeroList.Count );
				attackTraget = attackHeroList[ k ].transform;

				Vector3 target_pos = attackTraget.position;
				Vector3 diff = target_pos - transform.position;

				// Starts the dash only when no attack animation is running, turning to face the
				// target first.
				if ( !monsterAnim.isAttacking() )
				{
					if ( diff.x * monster.getDir() < 0 )
					{
						monster.changeDir( -monster.getDir() );
					}

					monsterAnim.attack1();
					move_speed = attack0_move_speed;

					attack1_timer = attack1_interval;
					attack1_move_timer = attack1_move_time;
				}
			}
			else
			{
				// With no candidate, the re-roll wait shrinks by 0.5 s.
				choice_attack_timer -= 0.5f;
			}
		}

		[DoNotRename]
		private void StartAtttack1Move()
		{
			// Runs on every client. m_isCalculHardValue stays false until EndAttack1Move.
			monster.m_isCalculHardValue = false;
			if ( !PhotonNetwork.isMasterClient )
			{
				return;
			}

			m_state = DeathLordState.Attack1_Move;

			isAttackMove = true;
			attackMoveSpeedDownTimer = 0;
			Vector3 trgetPos = attackTraget.position;

			Vector3 diff = trgetPos - transform.position;
			float adiffx = Mathf.Abs( diff.x );
			float adiffy = Mathf.Abs( diff.y );

			// If the chosen target is outside the cone, steering switches to the nearest hero,
			// while the launch angle below still uses the original offset.
			if ( adiffx < 10 && adiffy < 0.5f * adiffx )
			{
			}
			else
			{
				attackTraget = MyAI.getNearestTransform( ddSystem.stageCtrl.cur_stage.hero_layer, transform );
			}

			// The launch angle is taken from the horizontal and capped at 40 degrees. Facing right
			// (getDir 1) with a target 60 degrees above, it becomes 40 degrees, giving speed (25,
			// 25 × tan 40° × 0.8 ≈ 16.8).
			float angle = Mathf.Atan2( diff.y, diff.x );
			float a = Mathf.Abs( angle * Mathf.Rad2Deg );
			float maxAng = attack1_move_max_angle * Mathf.Deg2Rad;
			if ( a > 90 )
			{
				a = 180 - a;
			}

			float angle_temp = angle;
			if ( a > attack1_move_max_angle )
			{
				if ( angle_temp < 0 )
				{
					maxAng = -maxAng;
				}
				angle_temp = maxAng;
			}

			speed_vec = new Vector2( attack1_move_speed * monster.getDir(), attack1_move_speed * Mathf.Tan( angle_temp ) * monster.getDir() * 0.8f );
		}

		[DoNotRename]
		private void EndAttack1Move()
		{
			monster.m_isCalculHardValue = true;

			// Runs on every client. The boss's damage object gains 10 damage on each call, and
			// width and hard value are set to fixed values.
			DamageInfo di = transform.Find( "noumenon/damageObject" ).GetComponent<DamageInfo>();
			di.damage += 10;
			di.damage_width = 2;
			di.hard_value = 25;
			if ( !PhotonNetwork.isMasterClient )
			{
				return;
			}
			// Starts the 0.1 s slow-down that Attack1Move uses to bring the dash to a stop.
			attackMoveSpeedDownTimer = attackMoveSpeedDownTime;
		}

		[DoNotRename]
		private void EndAttack1()
		{
			if ( !PhotonNetwork.isMasterClient )
			{
				return;
			}
			// Same combo rules as EndAttack0, using combo_attack1_percent (80 in rampage). Rests
			// last 0.8 to 2 seconds when the budget is spent, or 0.8 to 1.5 seconds on the 30
			// percent rest roll.
			int k = Random.Range( 0, 100 );
			int t = combo_attack1_percent;
			attackTraget = null;
			attackTimer = attackTime;
			move_speed = monster.MoveSpeed;
			m_state = DeathLordState.Normal;
			if ( IsCanRanpage() )
			{
				m_state = DeathLordState.Rampage;
				t = rampage_combo_attack1_percent;
			}
			if ( k < t && combo_times_counter < combo_max_times )
			{
				attack0_timer = 0;
				combo_times_counter++;
				if ( Attack0() )
				{
					attackMode = AttackMode.Attack0;
				}
				else
				{
					int m = Random.Range( 0, do_attack1_percent + do_attack2_percent );
					if ( m < do_attack1_percent )
					{
						attack1_timer = 0;
						attackMode = AttackMode.Attack1;
					}
					else
					{
						attack2_timer = 0;
						attackMode = AttackMode.Attack2;
					}
				}
				choice_attack_timer = choice_attack_time;
			}
			else
			{
				if ( combo_times_counter >= combo_max_times )
				{
					combo_times_counter = 0;
					m_state = DeathLordState.Rest;
					m_rest_timer = Random.Range( 0.8f, 2f ) * idel_rate;
					return;
				}
				if ( Random.Range( 0, 100 ) < 30 )
				{
					m_state = DeathLordState.Rest;
					m_rest_timer = Random.Range( 0.8f, 1.5f ) * idel_rate;
				}
			}
		}

		private void Attack1Move()
		{
			if ( monsterAnim.IsDoingAttack1() )
			{
				if ( isAttackMove )
				{
					// speed_vec.x follows a sine ease from full speed to zero over
					// attackMoveSpeedDownTime. Halfway through, x speed is 25 × sin 45° ≈ 17.7.
					if ( attackMoveSpeedDownTimer > 0 )
					{
						attackMoveSpeedDownTimer -= Time.deltaTime;
						if ( attackMoveSpeedDownTimer <= 0 )
						{
							attackMoveSpeedDownTimer = 0;
							isAttackMove = false;
						}
						float s = Mathf.Sin( attackMoveSpeedDownTimer / attackMoveSpeedDownTime * Mathf.PI / 2 );
						speed_vec.x = attack1_move_speed * s * monster.getDir();
					}
					if ( attackTraget == null )
					{
						attackTraget = MyAI.getNearestTransform( ddSystem.stageCtrl.cur_stage.hero_layer, transform );
					}
					// Steering runs only while the dash heading is within 40 degrees of horizontal
					// and the target is ahead of the boss.
					float a = Mathf.Atan2( speed_vec.y, speed_vec.x );
					a = Mathf.Abs( a * Mathf.Rad2Deg );
					if ( a > 90 )
					{
						a = 180 - a;
					}

					if ( attackTraget != null && a < attack1_move_max_angle )
					{
						Vector3 diff = attackTraget.position - transform.position;
						if ( diff.x * monster.getDir() > 0 )
						{
							float ad = Mathf.Atan2( diff.y, diff.x ) * Mathf.Rad2Deg;
							float a1 = Mathf.Atan2( speed_vec.y, speed_vec.x ) * Mathf.Rad2Deg;
							// A heading error over 3 degrees nudges speed_vec.y by y_a per second
							// and renormalises to full dash speed. When the target lies beyond the
							// vertical, both angles are compared in 0 to 360 form.
							if ( Mathf.Abs( ad - a1 ) > 3 )
							{
								if ( ad > -90 && ad < 90 )
								{
									if ( ad > a1 )
									{
										speed_vec.y += y_a * Time.deltaTime;
									}
									else
									{
										speed_vec.y -= y_a * Time.deltaTime;
									}
									speed_vec = speed_vec.normalized * attack1_move_speed;
								}
								else
								{
									if ( ad < 0 )
									{
										ad = 360 + ad;
									}
									if ( a1 < 0 )
									{
										a1 = 360 + a1;
									}

									if ( ad < a1 )
									{
										speed_vec.y += y_a * Time.deltaTime;
									}
									else
									{
										speed_vec.y -= y_a * Time.deltaTime;
									}
									speed_vec = speed_vec.normalized * attack1_move_speed;
								}
							}
						}
					}

					monster.moveHandler.offset_x = speed_vec.x;
					monster.moveHandler.offset_y = speed_vec.y;
				}
				else
				{
					// Once the dash has ended but the animation goes on, normal movement takes
					// over.
					NormalMove();
				}
			}
		}

		private void Attack2()
		{
			if ( attack2_timer > 0 )
			{
				return;
			}
			// Starts the throw only when no attack animation is running; in Rampage the
			// boomerang's turn_timer is set to 5.
			if ( !monsterAnim.isAttacking() )
			{
				monsterAnim.attack2();
				attack2_timer = attack2_interval;

				if ( m_state == DeathLordState.Rampage )
				{
					GetComponent<Extra_DamageObject>().extra_damageObject.GetComponent<DeathLordBoomerang>().turn_timer = 5;
				}

				// Aims at the nearest hero. The boss turns toward it if needed, the extra damage
				// object's components get it via MsgSetupAttackTarget, and an RPC sends its
				// network id and the rampage flag to all clients.
				attackTraget = MyAI.getNearestTransform( ddSystem.stageCtrl.cur_stage.hero_layer, transform );
				if ( attackTraget != null )
				{
					if ( monster.getDir() * ( attackTraget.position.x - transform.position.x ) < 0 )
					{
						monster.moveHandler.needTurn = true;
					}
					GetComponent<Extra_DamageObject>().BroadcastMessage( "MsgSetupAttackTarget", attackTraget );

					bool flag;
					if ( m_state == DeathLordState.Rampage )
					{
						flag = true;
					}
					else
					{
						flag = false;
					}

					photonView.RPC( "OnEventSetAttackTarget", PhotonTargets.All, attackTraget.GetComponent<Creature>().NetId, flag );
				}
			}
		}

		[DoNotRename]
		private void EndAttack2()
		{
			if ( !PhotonNetwork.isMasterClient )
			{
				return;
			}
			// Combo rules as in EndAttack0, but it never chains into Attack0, and a repeated
			// Attack2 waits 0.5 s. move_speed is left unchanged.
			int k = Random.Range( 0, 100 );
			int t = combo_attack2_percent;
			attackTraget = null;
			attackTimer = attackTime;
			m_state = DeathLordState.Normal;
			if ( IsCanRanpage() )
			{
				m_state = DeathLordState.Rampage;
				t = rampage_combo_attack2_percent;
			}
			if ( k < t && combo_times_counter < combo_max_times )
			{
				combo_times_counter++;
				int m = Random.Range( 0, do_attack1_percent + do_attack2_percent );
				if ( m < do_attack1_percent )
				{
					attack1_timer = 0;
					attackMode = AttackMode.Attack1;
				}
				else
				{
					attack2_timer = 0.5f;
					attackMode = AttackMode.Attack2;
				}
				choice_attack_timer = choice_attack_time;
			}
			else
			{
				if ( combo_times_counter >= combo_max_times )
				{
					m_state = DeathLordState.Rest;
					combo_times_counter = 0;
					m_rest_timer = Random.Range( 1f, 2f ) * idel_rate;
					return;
				}
				if ( Random.Range( 0, 100 ) < 30 )
				{
					m_state = DeathLordState.Rest;
					m_rest_timer = Random.Range( 1f, 2f ) * idel_rate;
				}
			}
		}

		[DoNotRename]
		private void BornReapHook()
		{
			// Spawns the projectile and sets its flight angle toward attackTraget. With no target
			// it aims 2 units ahead with a tiny upward offset.
			extraDamageObject.bornExtraDamageObj( Creature.CreatureType.Enemy );

			bool change_dir_flag = false;
			Vector3 attack_target_pos = Vector3.zero;
			if ( attackTraget == null )
			{
				attack_target_pos = transform.position + new Vector3( monster.getDir() * 2, 0.01f, 0 );
			}
			else
			{
				attack_target_pos = attackTraget.transform.position;
			}
			float diffx = attack_target_pos.x - transform.position.x;
			// A zero x gap is nudged to 0.1 before the angle is taken.
			if ( diffx == 0 )
			{
				diffx = 0.1f;
			}
			float diffy = attack_target_pos.y - transform.position.y;

			float angle = Mathf.Atan2( diffy, diffx ) * Mathf.Rad2Deg;
			if ( diffx * monster.getDir() < 0 )
			{
				change_dir_flag = true;
			}
			// The angle is folded to 0 to 90 degrees from the horizontal on either side, then
			// capped at 25 degrees with the sign of diffy. A target 45 degrees below gives
			// fly_angle -25.
			float aa = Mathf.Abs( angle );
			if ( aa > 90 )
			{
				aa = 180 - aa;
			}

			if ( aa < attack2_max_angle )
			{
				if ( diffy < 0 )
				{
					extraDamageObject.fly_angle = -aa;
				}
				else
				{
					extraDamageObject.fly_angle = aa;
				}
			}
			else
			{
				if ( diffy < 0 )
				{
					extraDamageObject.fly_angle = -attack2_max_angle;
				}
				else
				{
					extraDamageObject.fly_angle = attack2_max_angle;
				}
			}

			if ( change_dir_flag )
			{
				monster.changeDir( -monster.getDir() );
			}
		}

		protected override void BeAttackedManyTimes()
		{
			base.BeAttackedManyTimes();
			// After repeated hits the boss counters with Attack0 70 percent of the time, else
			// Attack1, clearing that attack's cooldown.
			m_state = DeathLordState.Normal;
			int k = Random.Range( 0, 100 );
			if ( k < 70 )
			{
				attack0_timer = 0;
				attackMode = AttackMode.Attack0;
			}
			else
			{
				attack1_timer = 0;
				attackMode = AttackMode.Attack1;
			}
		}

		[PunRPC]
		protected void OnEventSetAttackTarget( int atk_id, bool bool_flag )
		{
			// An unknown network id leaves attackTraget unchanged, while the flag still sets
			// turn_timer to 5 on each client.
			PhotonView _photonView = PhotonView.Find( atk_id );
			if ( null != _photonView )
			{
				attackTraget = _photonView.transform;
			}

			if ( bool_flag )
			{
				GetComponent<Extra_DamageObject>().extra_damageObject.GetComponent<DeathLordBoomerang>().turn_timer = 5;
			}
		}
	}
}
