/*
 * Drives the first phase of a two-phase boss fight over Photon. Start sets the attack cooldowns
 * from the hero count, a global cooldown factor and the difficulty. StartAnim runs a scripted
 * intro of dialog lines before the born animation, and StopPainting can cut that intro short. Each
 * frame, Update holds health fixed once it falls to half; then, on the master client only, it
 * cycles Ready, Battle and Rest, steering the boss and firing heavy attacks and reaphook throws
 * that keep each other at least one second apart. At half health, UpdateToP2 sends an RPC to play
 * attack1, and EvtToP2Trigger hands position, facing, health and the boss-list slots to the
 * second-phase boss.
 */
namespace Solvenex
{
	using OPS.Obfuscator.Attribute;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	
	public class AI_Boss_DeathLord_II : BossAI
	{
		public enum DeathLordIIState
		{
			Ready,
			
			Rest,
			
			Battle
		}
		
		private DDSystem ddSystem;
		
		private Monster monster;
		
		private MonsterAnim monsterAnim;
		
		private bool isBossDIe;
		
		/// <summary>
		/// Current phase of the master-side state machine; it starts at Ready, the enum's default
		/// value.
		/// </summary>
		private AI_Boss_DeathLord_II.DeathLordIIState m_state;
		
		/// <summary>
		/// Seconds left in the current Battle or Rest phase; Update counts it down.
		/// </summary>
		private float m_state_timer;
		
		private Transform attack_target;
		
		private DamageInfo m_damageInfo;
		
		public List<DictionaryOfGameLanguageAndString> m_startDialog;
		
		private int m_currentStartDialogIndex;
		
		/// <summary>
		/// Countdown for re-picking the nearest hero; it is reset to 0.5 s, so the target is
		/// refreshed twice a second while one exists.
		/// </summary>
		private float reset_target_timer;
		
		/// <summary>
		/// True while UpdateMove is backing the boss away horizontally instead of closing in;
		/// battleMoveAway_timer bounds how long this lasts.
		/// </summary>
		private bool isBattleMoveAway;
		
		private float battleMoveAway_timer;
		
		/// <summary>
		/// Seconds until a heavy attack may start; UpdateReaphookThrow raises it to at least 1, so
		/// the two attacks never start back to back.
		/// </summary>
		private float heavyAtk_timer;
		
		private float heavyAtk_interval;
		
		private Transform heavyAtk_target;
		
		/// <summary>
		/// Works like heavyAtk_timer, but for the reaphook throw; UpdateHeavyAttack raises it to at
		/// least 1.
		/// </summary>
		private float reaphookThrow_timer;
		
		private float reaphookThrow_interval;
		
		private Transform reapHookThrow_target;
		
		/// <summary>
		/// Angle in degrees for the next pair of off-hand throws; it starts at -30 and grows by 30
		/// after each EvtBornOffHand.
		/// </summary>
		private float throw_offHand_angle = -30f;
		
		private const float throw_reaphook_max_angle = 25f;
		
		public BossStageCtrl bossStageCtrl;
		
		public GateOpenWhenBossDie gateOpenScript;
		
		public AI_Boss_DeathLord_II_P2 m_boss_p2;
		
		public GameObject offHand_prefab;
		
		/// <summary>
		/// Set on the master once the phase change starts; from then on Update stops running the
		/// state machine.
		/// </summary>
		private bool isTurnToP2;
		
		/// <summary>
		/// Health value held fixed once the boss is at or below half health; 0 means no value has
		/// been captured yet.
		/// </summary>
		private int tempCurHP;
		
		/// <summary>
		/// The post-increment returns the current entry in the player's language and then advances
		/// the index, so each call yields the next line.
		/// </summary>
		private string NextStartDialog()
		{
			return this.m_startDialog[this.m_currentStartDialogIndex++][GameSettingMgr.singleton.language];
		}
		
		/// <summary>
		/// True once every line has been shown; with an empty list it is true at once, and the
		/// intro shows no dialog.
		/// </summary>
		private bool IsEndStartDialog()
		{
			if (this.m_currentStartDialogIndex >= this.m_startDialog.Count)
			{
				return true;
			}
			return false;
		}
		
		protected override void Start()
		{
			base.Start();
			this.ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
			this.monster = base.GetComponent<Monster>();
			this.monsterAnim = base.GetComponent<MonsterAnim>();
			this.monsterAnim.unactivated();
			this.m_damageInfo = this.monster.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			// Example: one hero gives 5 s for the throw and 5.5 s for the heavy attack; with
			// CD_Interval 1 on Nightmare these become 4 s and 4.4 s.
			if (this.ddSystem.heros.Count == 1)
			{
				this.heavyAtk_interval = 5.5f;
				this.reaphookThrow_interval = 5f;
			}
			else
			{
				this.heavyAtk_interval = 4.5f;
				this.reaphookThrow_interval = 4f;
			}
			this.heavyAtk_interval *= GameSettingMgr.singleton.CD_Interval;
			this.reaphookThrow_interval *= GameSettingMgr.singleton.CD_Interval;
			if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
			{
				this.heavyAtk_interval *= 0.8f;
				this.reaphookThrow_interval *= 0.8f;
			}
		}
		
		public override void StartAnim()
		{
			base.StartAnim();
			// Started by name so that StopPainting can stop it with StopCoroutine using the same
			// string.
			base.StartCoroutine("BeforeBossPainting");
		}
		
		private IEnumerator BeforeBossPainting()
		{
			this.monsterAnim.EventRun();
			yield return new WaitForSeconds(1.5f);
			// Each line stays up for 4 s; with three lines the intro lasts about 1.5 + 12 + 0.5 =
			// 14 s before the camera shake.
			while (!this.IsEndStartDialog())
			{
				this.monsterAnim.Talking();
				this.monster.Talking(this.NextStartDialog(), true, false, false);
				yield return new WaitForSeconds(4f);
			}
			if (null != this.monster.dialogBox)
			{
				this.monster.dialogBox.HideDialog();
			}
			yield return new WaitForSeconds(0.3f);
			this.monsterAnim.born();
			yield return new WaitForSeconds(0.2f);
			this.ddSystem.camCtrl.Shake(0.5f, 0.05f);
			this.ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
			yield break;
		}
		
		public override void StopPainting()
		{
			base.StopPainting();
			this.monster.EndTalking();
			// Skipping the intro ends the talk and stops the coroutine, then plays born with the
			// shake only if the animator is not already in born or idle, so a skip after born has
			// begun does not replay it.
			base.StopCoroutine("BeforeBossPainting");
			if (this.monsterAnim.isNotInState("born") && this.monsterAnim.isNotInState("idle"))
			{
				this.monsterAnim.born();
				this.ddSystem.camCtrl.Shake(0.5f, 0.05f);
				this.ddSystem.joystickCtrl.SoftShakeJoystick(0.5f);
			}
		}
		
		private void Update()
		{
			if (!this.photonView.isActived)
			{
				return;
			}
			if (this.isBossDIe)
			{
				return;
			}
			// Runs on every client, before the master check. Once health reaches half (for example
			// 500 of 1000), the first value seen is stored and written back each frame, so further
			// damage does not lower it and IsAlive stays true. A stored value of 0 becomes 1.
			// Knockback and hard-value calculation are turned off for the same span.
			if (this.monster.propertiesInspector.CurrentHp <= this.monster.propertiesInspector.maxHp * 0.5f)
			{
				if (this.tempCurHP == 0)
				{
					this.tempCurHP = this.monster.propertiesInspector.CurrentHp;
				}
				if (this.tempCurHP == 0)
				{
					this.tempCurHP = 1;
				}
				this.monster.propertiesInspector.CurrentHp = this.tempCurHP;
				this.monster.IsAlive = true;
				this.monster.m_isCanKonckBack = false;
				this.monster.m_isCalculHardValue = false;
			}
			// With health above half, a dead monster marks the boss dead, so later frames return
			// at once.
			if (!this.monster.IsAlive)
			{
				this.isBossDIe = true;
				return;
			}
			// Only the master client runs the AI below; other clients follow through the RPCs it
			// sends.
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			if (this.isTurnToP2)
			{
				return;
			}
			// Ready moves to Battle when any hero is within 9 units horizontally or the boss has
			// taken any damage; Battle then lasts a random 5 to 10 s.
			if (this.m_state == AI_Boss_DeathLord_II.DeathLordIIState.Ready)
			{
				foreach (Hero hero in this.ddSystem.heros)
				{
					if (Mathf.Abs(hero.transform.position.x - base.transform.position.x) < 9f)
					{
						this.m_state = AI_Boss_DeathLord_II.DeathLordIIState.Battle;
						this.m_state_timer = UnityEngine.Random.Range(5f, 10f);
						break;
					}
				}
				if (this.monster.propertiesInspector.CurrentHp < this.monster.propertiesInspector.maxHp)
				{
					this.m_state = AI_Boss_DeathLord_II.DeathLordIIState.Battle;
					this.m_state_timer = UnityEngine.Random.Range(5f, 10f);
				}
			}
			else if (this.m_state == AI_Boss_DeathLord_II.DeathLordIIState.Rest)
			{
				// Rest stands idle but still lets both attacks fire when ready; after 0.5 to 2 s
				// it returns to Battle with a fresh approach, clearing any move-away.
				this.monsterAnim.idle();
				this.UpdateHeavyAttack();
				this.UpdateReaphookThrow();
				this.m_state_timer -= Time.deltaTime;
				if (this.m_state_timer < 0f)
				{
					this.m_state = AI_Boss_DeathLord_II.DeathLordIIState.Battle;
					this.isBattleMoveAway = false;
					this.m_state_timer = UnityEngine.Random.Range(5f, 10f);
				}
			}
			else if (this.m_state == AI_Boss_DeathLord_II.DeathLordIIState.Battle)
			{
				// Battle steers the boss with UpdateMove while attacking, and rests when its timer
				// runs out.
				this.UpdateMove();
				this.UpdateHeavyAttack();
				this.UpdateReaphookThrow();
				this.m_state_timer -= Time.deltaTime;
				if (this.m_state_timer < 0f)
				{
					this.m_state = AI_Boss_DeathLord_II.DeathLordIIState.Rest;
					this.m_state_timer = UnityEngine.Random.Range(0.5f, 2f);
				}
			}
			// Reached in Ready, Rest and Battle alike, so the half-health check runs on every
			// master frame until the phase change begins.
			this.UpdateToP2();
		}
		
		private void UpdateMove()
		{
			// Steering is left alone during attack animations, because the attack updaters drive
			// movement then.
			if (this.monsterAnim.isAttacking())
			{
				return;
			}
			// The first target is picked at once; after that, the nearest hero under hero_layer is
			// chosen again every 0.5 s.
			if (null == this.attack_target)
			{
				this.attack_target = MyAI.getNearestTransform(this.ddSystem.stageCtrl.cur_stage.hero_layer.transform, base.transform);
			}
			else
			{
				this.reset_target_timer -= Time.deltaTime;
				if (this.reset_target_timer < 0f)
				{
					this.reset_target_timer = 0.5f;
					this.attack_target = MyAI.getNearestTransform(this.ddSystem.stageCtrl.cur_stage.hero_layer.transform, base.transform);
				}
			}
			// With no hero found, the boss rests for 1 s before trying again.
			if (null == this.attack_target)
			{
				this.m_state = AI_Boss_DeathLord_II.DeathLordIIState.Rest;
				this.m_state_timer = 1f;
				return;
			}
			float num = Mathf.Abs(this.attack_target.position.x - base.transform.position.x);
			float num2 = Mathf.Abs(this.attack_target.position.y - base.transform.position.y);
			// num is the horizontal gap, num2 the vertical gap, and num3 the MyMath.DistanceYHalf
			// distance used for speed and closeness.
			float num3 = MyMath.DistanceYHalf(this.attack_target.position, base.transform.position);
			if (this.isBattleMoveAway)
			{
				// Offsets are applied only when move() returns true.
				bool flag = this.monsterAnim.move();
				if (flag)
				{
					// Adding 1 to x, away from zero, keeps a horizontal component even when the
					// hero is straight above or below. Negating x below moves the boss away
					// horizontally, while the unnegated, doubled y keeps it drifting toward the
					// hero's row at 1.25 times move speed.
					Vector2 vector = this.attack_target.position - base.transform.position;
					if (vector.x > 0f)
					{
						vector.x += 1f;
					}
					else
					{
						vector.x -= 1f;
					}
					vector.y *= 2f;
					vector = vector.normalized * this.monster.MoveSpeed * 1.25f;
					this.monster.moveHandler.offset_x = -vector.x;
					this.monster.moveHandler.offset_y = vector.y;
					if (vector.x * (float)this.monster.getDir() < 0f)
					{
						this.monster.moveHandler.needTurn = true;
					}
				}
				this.battleMoveAway_timer -= Time.deltaTime;
				if (this.battleMoveAway_timer < 0f)
				{
					this.isBattleMoveAway = false;
				}
			}
			else
			{
				// The approach weights the vertical gap four times so rows are matched sooner, and
				// it speeds up with distance: a num3 of 10 gives 1.5 times move speed.
				Vector3 position = this.attack_target.position;
				bool flag2 = this.monsterAnim.move();
				if (flag2)
				{
					Vector2 vector2 = position - base.transform.position;
					vector2.y *= 4f;
					vector2 = vector2.normalized * this.monster.MoveSpeed * (1f + num3 / 20f);
					this.monster.moveHandler.offset_x = vector2.x;
					this.monster.moveHandler.offset_y = vector2.y;
					if (vector2.x * (float)this.monster.getDir() < 0f)
					{
						this.monster.moveHandler.needTurn = true;
					}
				}
			}
			if (!this.isBattleMoveAway)
			{
				// Backs off for 0.5 to 2 s when the hero is more above or below than beside the
				// boss, closer than 1.5, or within 2 horizontally but more than 1.5 vertically.
				if (num < num2 || num3 < 1.5f || (num < 2f && num2 > 1.5f))
				{
					this.isBattleMoveAway = true;
					this.battleMoveAway_timer = UnityEngine.Random.Range(0.5f, 2f);
				}
			}
		}
		
		private void UpdateHeavyAttack()
		{
			// While attack0 plays, up to 80% of its clip, the boss drifts. Within 3 units it backs
			// away horizontally at half speed (0.7 on Nightmare); farther out it closes in at 0.7
			// speed. Turning is allowed only in the first half of the clip.
			if (!this.monsterAnim.isNotInState("attack0") && null != this.heavyAtk_target && this.monsterAnim.cur_stateInfo.normalizedTime < 0.8f)
			{
				float num = MyMath.DistanceYHalf(this.heavyAtk_target.position, base.transform.position);
				if (num < 3f)
				{
					Vector2 vector = this.heavyAtk_target.position - base.transform.position;
					if (vector.x > 0f)
					{
						vector.x += 1f;
					}
					else
					{
						vector.x -= 1f;
					}
					vector.y *= 2f;
					if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
					{
						vector = vector.normalized * this.monster.MoveSpeed * 0.7f;
					}
					else
					{
						vector = vector.normalized * this.monster.MoveSpeed * 0.5f;
					}
					this.monster.moveHandler.offset_x = -vector.x;
					this.monster.moveHandler.offset_y = vector.y;
					if (this.monsterAnim.cur_stateInfo.normalizedTime < 0.5f && vector.x * (float)this.monster.getDir() < 0f)
					{
						this.monster.moveHandler.needTurn = true;
					}
				}
				else
				{
					Vector2 vector2 = this.heavyAtk_target.position - base.transform.position;
					vector2.y *= 4f;
					vector2 = vector2.normalized * this.monster.MoveSpeed * 0.7f;
					this.monster.moveHandler.offset_x = vector2.x;
					this.monster.moveHandler.offset_y = vector2.y;
					if (this.monsterAnim.cur_stateInfo.normalizedTime < 0.5f && vector2.x * (float)this.monster.getDir() < 0f)
					{
						this.monster.moveHandler.needTurn = true;
					}
				}
			}
			// The cooldown counts down on each call in Rest and Battle; the search below starts
			// only when it has run out and the animator allows an attack.
			if (this.heavyAtk_timer > 0f)
			{
				this.heavyAtk_timer -= Time.deltaTime;
				return;
			}
			if (!this.monsterAnim.isCanAtk())
			{
				return;
			}
			// Makes as many random picks as hero_layer has children, and picks can repeat, so an
			// in-range hero can be missed on one frame and is tried again on the next.
			for (int i = 0; i < this.ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)
			{
				int index = UnityEngine.Random.Range(0, this.ddSystem.stageCtrl.cur_stage.hero_layer.childCount);
				Transform child = this.ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(index);
				float num2 = Mathf.Abs(child.transform.position.x - base.transform.position.x);
				float num3 = Mathf.Abs(child.transform.position.y - base.transform.position.y);
				// A heavy attack needs a living hero within 0.8 vertically and 4 horizontally. The
				// new cooldown is the interval times 0.8 to 1.2; for example, 4.4 s becomes 3.52
				// to 5.28 s.
				if (num3 < 0.8f && num2 < 4f)
				{
					Creature component = child.GetComponent<Creature>();
					if (null != component && component.IsAlive)
					{
						this.heavyAtk_timer = this.heavyAtk_interval * UnityEngine.Random.Range(0.8f, 1.2f);
						if (this.reaphookThrow_timer < 1f)
						{
							this.reaphookThrow_timer = 1f;
						}
						this.heavyAtk_target = child.transform;
						this.turnToTransform(child.transform);
						this.monsterAnim.attack0();
						return;
					}
				}
			}
		}
		
		private void UpdateReaphookThrow()
		{
			// The same drift as the heavy attack, but for attack2 and with no clip-time cap:
			// within 4 units it backs off at full move speed, and otherwise it closes in at 0.7
			// speed.
			if (!this.monsterAnim.isNotInState("attack2") && null != this.reapHookThrow_target)
			{
				float num = MyMath.DistanceYHalf(this.reapHookThrow_target.position, base.transform.position);
				if (num < 4f)
				{
					Vector2 vector = this.reapHookThrow_target.position - base.transform.position;
					if (vector.x > 0f)
					{
						vector.x += 1f;
					}
					else
					{
						vector.x -= 1f;
					}
					vector.y *= 2f;
					vector = vector.normalized * this.monster.MoveSpeed * 1f;
					this.monster.moveHandler.offset_x = -vector.x;
					this.monster.moveHandler.offset_y = vector.y;
					if (this.monsterAnim.cur_stateInfo.normalizedTime < 0.5f && vector.x * (float)this.monster.getDir() < 0f)
					{
						this.monster.moveHandler.needTurn = true;
					}
				}
				else
				{
					Vector2 vector2 = this.reapHookThrow_target.position - base.transform.position;
					vector2.y *= 4f;
					vector2 = vector2.normalized * this.monster.MoveSpeed * 0.7f;
					this.monster.moveHandler.offset_x = vector2.x;
					this.monster.moveHandler.offset_y = vector2.y;
					if (this.monsterAnim.cur_stateInfo.normalizedTime < 0.5f && vector2.x * (float)this.monster.getDir() < 0f)
					{
						this.monster.moveHandler.needTurn = true;
					}
				}
			}
			if (this.reaphookThrow_timer > 0f)
			{
				this.reaphookThrow_timer -= Time.deltaTime;
				return;
			}
			if (!this.monsterAnim.isCanAtk())
			{
				return;
			}
			for (int i = 0; i < this.ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)
			{
				int index = UnityEngine.Random.Range(0, this.ddSystem.stageCtrl.cur_stage.hero_layer.childCount);
				Transform child = this.ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(index);
				float num2 = Mathf.Abs(child.transform.position.x - base.transform.position.x);
				float num3 = Mathf.Abs(child.transform.position.y - base.transform.position.y);
				// The throw range is wider than the heavy attack's: within 1.5 vertically and 7
				// horizontally.
				if (num3 < 1.5f && num2 < 7f)
				{
					Creature component = child.GetComponent<Creature>();
					if (null != component && component.IsAlive)
					{
						this.reaphookThrow_timer = this.reaphookThrow_interval * UnityEngine.Random.Range(0.8f, 1.2f);
						if (this.heavyAtk_timer < 1f)
						{
							this.heavyAtk_timer = 1f;
						}
						this.reapHookThrow_target = child.transform;
						this.turnToTransform(child.transform);
						this.monsterAnim.attack2();
						return;
					}
				}
			}
		}
		
		[DoNotRename]
		private void EvtBornReaphook()
		{
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			// Sends the chosen target's position, so every client spawns the reaphooks from the
			// same aim point.
			this.photonView.RPC("OnEventBornReaphook", PhotonTargets.All, new object[]
			{
				this.reapHookThrow_target.position
			});
		}
		
		[PunRPC]
		protected void OnEventBornReaphook(Vector3 t_pos)
		{
			// Spawns two reaphooks, facing opposite ways: one 2.1 ahead and 0.2 lower, the other
			// 1.7 behind and 0.7 higher. Each client creates them locally under the stage's
			// temporary layer.
			Vector3 position = base.transform.position;
			Vector3 position2 = base.transform.position;
			position.x += (float)this.monster.getDir() * 2.1f;
			position.y -= 0.2f;
			position2.x -= (float)this.monster.getDir() * 1.7f;
			position2.y += 0.7f;
			GameObject extra_damageObject = base.GetComponent<Extra_DamageObject>().extra_damageObject;
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(extra_damageObject);
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(extra_damageObject);
			gameObject.transform.position = position;
			gameObject2.transform.position = position2;
			gameObject.transform.parent = this.ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			gameObject2.transform.parent = this.ddSystem.stageCtrl.cur_stage.temp_objs_layer;
			gameObject.GetComponent<Entity>().changeDir(this.monster.getDir());
			gameObject2.GetComponent<Entity>().changeDir(-this.monster.getDir());
			DamageInfo component = gameObject.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			DamageInfo component2 = gameObject2.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
			// Both copies get the same collider tag and the damage value of the boss's own damage
			// object.
			component.tag = "eDamage_collider";
			component2.tag = "eDamage_collider";
			component.damage = this.m_damageInfo.damage;
			component2.damage = this.m_damageInfo.damage;
			if (GameDifficultyMode.getSingleton().Mode == GameDifficultyMode.DifficultyMode.Nightmare)
			{
				DeathLordBoomerang component3 = gameObject.GetComponent<DeathLordBoomerang>();
				DeathLordBoomerang component4 = gameObject2.GetComponent<DeathLordBoomerang>();
				component3.turn_timer = 4;
				component4.turn_timer = 4;
			}
			// Aim angle: Atan2 of the gap times the radians-to-degrees factor, folded into 0 to 90
			// so only the slope counts, then capped at 25; a zero horizontal gap is nudged to 0.1.
			// Example: a target 4 left and 1 up gives about 166, folded to 14, so the front hook
			// flies at 14 and the rear at -14; 2 right and 3 down gives 56, which is capped, so
			// the hooks fly at -25 and 25.
			Vector3 vector = t_pos;
			float num = vector.x - base.transform.position.x;
			if (num == 0f)
			{
				num = 0.1f;
			}
			float num2 = vector.y - base.transform.position.y;
			float num3 = Mathf.Atan2(num2, num) * 57.29578f;
			float num4 = Mathf.Abs(num3);
			if (num4 > 90f)
			{
				num4 = 180f - num4;
			}
			if (num4 < 25f)
			{
				if (num2 < 0f)
				{
					gameObject.GetComponent<FlyingObj>().SetFlyDir(-num4);
					gameObject2.GetComponent<FlyingObj>().SetFlyDir(num4);
				}
				else
				{
					gameObject.GetComponent<FlyingObj>().SetFlyDir(num4);
					gameObject2.GetComponent<FlyingObj>().SetFlyDir(-num4);
				}
			}
			else if (num2 < 0f)
			{
				gameObject.GetComponent<FlyingObj>().SetFlyDir(-25f);
				gameObject2.GetComponent<FlyingObj>().SetFlyDir(25f);
			}
			else
			{
				gameObject.GetComponent<FlyingObj>().SetFlyDir(25f);
				gameObject2.GetComponent<FlyingObj>().SetFlyDir(-25f);
			}
		}
		
		private void UpdateToP2()
		{
			// Waits until the animator allows an attack, so the phase change does not cut into
			// one.
			if (!this.monsterAnim.isCanAtk())
			{
				return;
			}
			// isTurnToP2 halts the state machine on the master, and tempCurHP captures the current
			// value so the hold in Update keeps it; the RPC plays attack1 on all clients.
			if (this.monster.propertiesInspector.CurrentHp <= this.monster.propertiesInspector.maxHp * 0.5f)
			{
				this.isTurnToP2 = true;
				this.tempCurHP = this.monster.propertiesInspector.CurrentHp;
				this.photonView.RPC("OnEventTurnToP2", PhotonTargets.All, new object[0]);
				base.StartCoroutine(this.TurnToP2Check());
			}
		}
		
		/// <summary>
		/// Sends the phase-change RPC again if the second-phase boss has not started its AI 2 s
		/// later.
		/// </summary>
		private IEnumerator TurnToP2Check()
		{
			yield return new WaitForSeconds(2f);
			if (!this.m_boss_p2.isHadStartAI())
			{
				this.photonView.RPC("OnEventTurnToP2", PhotonTargets.All, new object[0]);
			}
			yield break;
		}
		
		[DoNotRename]
		private void EvtBornOffHand()
		{
			// Master only; PhotonNetwork.Instantiate makes the same two off-hands appear on the
			// other clients.
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}
			Vector3 position = base.transform.position;
			Vector3 position2 = base.transform.position;
			position.x += 2.1f * (float)this.monster.getDir();
			position.y -= 0.2f;
			position2.x -= 1.7f * (float)this.monster.getDir();
			position2.y += 0.7f;
			// Adds jitter of up to 0.4 horizontally and 0.2 vertically.
			position.x += UnityEngine.Random.Range(-0.4f, 0.4f);
			position.y += UnityEngine.Random.Range(-0.2f, 0.2f);
			position2.x += UnityEngine.Random.Range(-0.4f, 0.4f);
			position2.y += UnityEngine.Random.Range(-0.2f, 0.2f);
			GameObject gameObject = PhotonNetwork.Instantiate(this.offHand_prefab.name, position, Quaternion.identity, 0);
			GameObject gameObject2 = PhotonNetwork.Instantiate(this.offHand_prefab.name, position2, Quaternion.identity, 0);
			gameObject.transform.position = position;
			gameObject2.transform.position = position2;
			gameObject.GetComponent<Entity>().changeDir(this.monster.getDir());
			gameObject2.GetComponent<Entity>().changeDir(-this.monster.getDir());
			// Each direction is (1, tan angle), turned to the boss's facing and then normalized;
			// the second mirrors the first vertically. Example: facing 1 at -30 degrees gives
			// about (0.87, -0.5) and (-0.87, 0.5), and the angle then becomes 0 for the next pair.
			Vector2 normalized = Vector2.one;
			normalized.y = normalized.x * Mathf.Tan(this.throw_offHand_angle * 0.017453292f);
			normalized.x *= (float)this.monster.getDir();
			normalized = normalized.normalized;
			Vector2 normalized2 = Vector2.one;
			normalized2.y = -normalized2.x * Mathf.Tan(this.throw_offHand_angle * 0.017453292f);
			normalized2.x *= (float)(-(float)this.monster.getDir());
			normalized2 = normalized2.normalized;
			this.throw_offHand_angle += 30f;
			gameObject.GetComponent<AI_Boss_DeathLord_II_OffHand>().throw_dir = normalized;
			gameObject2.GetComponent<AI_Boss_DeathLord_II_OffHand>().throw_dir = normalized2;
		}
		
		[PunRPC]
		protected void OnEventTurnToP2()
		{
			// Runs on every client: plays attack1 directly and turns off knockback and hard-value
			// calculation for the change.
			this.monsterAnim.animator.Play("attack1");
			this.monster.m_isCanKonckBack = false;
			this.monster.m_isCalculHardValue = false;
		}
		
		[DoNotRename]
		private void EvtToP2Trigger()
		{
			// Hand-off: P2 takes this boss's position and facing and starts its AI, and this boss
			// is moved 45 units up and 45 right. Both boss lists then hold only P2, which inherits
			// max and current health, so the bar continues from where phase one stopped.
			this.m_boss_p2.transform.position = base.transform.position;
			this.m_boss_p2.GetComponent<Entity>().changeDir(this.monster.getDir());
			this.m_boss_p2.startAI();
			Vector3 position = base.transform.position;
			position.y += 45f;
			position.x += 45f;
			base.transform.position = position;
			this.bossStageCtrl.boss_list.Clear();
			this.bossStageCtrl.boss_list.Add(this.m_boss_p2.GetComponent<Monster>());
			BossStageUI component = this.bossStageCtrl.GetComponent<BossStageUI>();
			component.boss_list.Clear();
			component.boss_list.Add(this.m_boss_p2.GetComponent<Monster>());
			Monster component2 = this.m_boss_p2.GetComponent<Monster>();
			component2.propertiesInspector.maxHp = this.monster.propertiesInspector.maxHp;
			component2.propertiesInspector.CurrentHp = this.monster.propertiesInspector.CurrentHp;
		}
		
		/// <summary>
		/// The product of facing and horizontal gap is negative only when the target is behind, and
		/// that requests a turn.
		/// </summary>
		private void turnToTransform(Transform t)
		{
			if ((float)this.monster.getDir() * (t.position.x - base.transform.position.x) < 0f)
			{
				this.monster.moveHandler.needTurn = true;
			}
		}
		
		[DoNotRename]
		private void EndAttack0()
		{
		}

		[DoNotRename]
		private void EndAttack2()
		{
		}
	}
}
