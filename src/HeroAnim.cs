using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Plays a hero's states on its Animator and answers which one it is in. The common attacks
	/// are the combo attackA, attackAA, attackAAA, attackAAAA inside the "attack" state machine;
	/// the others sit on "Base Layer" under their names (idle, move, run, jump, jump_attack,
	/// dashAttack, specialAction, specialAction2, skill, counterAttack..., beAttackedA/B,
	/// fellDown, die, pray, revive, ...). The owner writes the current state into the hero's
	/// network state; the other clients follow it while IsSyncAnim is set.
	/// </summary>
	public class HeroAnim : MonoBehaviour
	{
		protected const float fadeTime = 0.1f;

		/// <summary>
		/// How far a combo attack must have played before the next press chains the next one.
		/// </summary>
		protected const float comboTime = 0.4f;

		static readonly string[] combo = { "attackA", "attackAA", "attackAAA", "attackAAAA" };

		public Animator animator;
		[NonSerialized]
		public AnimatorStateInfo cur_stateInfo;
		[NonSerialized]
		public AnimatorStateInfo next_stateInfo;

		protected HeroBase hero;

		private bool isSyncAnim = true;
		private Dictionary<string, AnimationClip> stateClips = new Dictionary<string, AnimationClip>();

		public HeroAnim()
		{
		}

		/// <summary>
		/// Whether a non-owner copy follows the owner's animator state.
		/// </summary>
		public bool IsSyncAnim
		{
			get { return isSyncAnim; }
			set { isSyncAnim = value; }
		}

		protected virtual void Awake()
		{
			if (animator == null)
			{
				animator = GetComponent<Animator>();
			}
			hero = GetComponent<HeroBase>();
		}

		protected virtual void Update()
		{
			UpdateStateInfo();
			if (hero == null || !hero.isHasPun || !hero.photonView.isActived)
			{
				return;
			}
			CreatureStatePun state = hero.entity_state as CreatureStatePun;
			if (state == null)
			{
				return;
			}
			if (hero.IsOwner)
			{
				state.animator_cur_state = animator.IsInTransition(0) ? next_stateInfo.fullPathHash : cur_stateInfo.fullPathHash;
			}
			else if (isSyncAnim && state.animator_cur_state != 0 && state.animator_cur_state != cur_stateInfo.fullPathHash
				&& !animator.IsInTransition(0) && IsCanFellDown(state.animator_cur_state))
			{
				animator.CrossFade(state.animator_cur_state, 0.05f);
			}
		}

		public void UpdateStateInfo()
		{
			cur_stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			next_stateInfo = animator.GetNextAnimatorStateInfo(0);
		}

		/// <summary>
		/// Whether a state received from the owner may be cross-faded to: falling down, dying and
		/// reviving are played by each client itself when the hit or death reaches it.
		/// </summary>
		protected bool IsCanFellDown(int state_hash)
		{
			return state_hash != hash("fellDown") && state_hash != hash("die") && state_hash != hash("revive")
				&& state_hash != hash("beKnockedDown");
		}

		static int hash(string state)
		{
			return Animator.StringToHash("Base Layer." + state);
		}

		static int comboHash(int index)
		{
			return Animator.StringToHash("Base Layer.attack." + combo[index]);
		}

		bool isIn(params string[] states)
		{
			UpdateStateInfo();
			foreach (string state in states)
			{
				if (cur_stateInfo.fullPathHash == hash(state))
				{
					return true;
				}
			}
			return false;
		}

		bool isNextIn(params string[] states)
		{
			foreach (string state in states)
			{
				if (next_stateInfo.fullPathHash == hash(state))
				{
					return true;
				}
			}
			return false;
		}

		int comboIndex()
		{
			UpdateStateInfo();
			for (int i = 0; i < combo.Length; i++)
			{
				if (cur_stateInfo.fullPathHash == comboHash(i))
				{
					return i;
				}
			}
			return -1;
		}

		void play(string state)
		{
			animator.CrossFade(state, fadeTime);
		}

		bool isFree()
		{
			return !animator.IsInTransition(0) && isIn("idle", "move", "run");
		}

		#region state questions

		public bool IsIdle()
		{
			return isIn("idle");
		}

		public bool isMoving()
		{
			return isIn("move", "run");
		}

		public bool isRuning()
		{
			return isIn("run");
		}

		/// <summary>
		/// Standing, walking or running: the hero may be moved.
		/// </summary>
		public bool IsCanMove()
		{
			return isIn("idle", "move", "run");
		}

		public bool isCommonAttack()
		{
			return comboIndex() >= 0;
		}

		public bool isJumpAttack()
		{
			return isIn("jump_attack", "jump_attack_end");
		}

		public bool IsDashAttack()
		{
			return isIn("dashAttack");
		}

		public bool isSpecialAction()
		{
			return isIn("specialAction", "specialAction2");
		}

		/// <summary>
		/// On the way into a special action (cross-fading to it).
		/// </summary>
		public bool isToSpecialAction()
		{
			UpdateStateInfo();
			return animator.IsInTransition(0) && isNextIn("specialAction", "specialAction2");
		}

		public bool IsDoingSkill()
		{
			return isIn("skill");
		}

		public bool isAttacking()
		{
			return isCommonAttack() || isIn("dashAttack", "jump_attack", "specialAction", "specialAction2", "skill",
				"counterAttack", "counterAttackAA", "counterAttackToShield", "bowDodgeAtk");
		}

		public bool isGunPowderAtk()
		{
			return isIn("specialAction2");
		}

		public bool isCounterAttack()
		{
			return isIn("counterAttack");
		}

		public bool IsOrToCounterAttack()
		{
			return isIn("counterAttack", "counterAttackAA", "counterAttackToShield") || isNextIn("counterAttack", "counterAttackAA", "counterAttackToShield");
		}

		public bool IsOrToCounterAttackAA()
		{
			return isIn("counterAttackAA") || isNextIn("counterAttackAA");
		}

		public bool isCounterAttackToShield()
		{
			return isIn("counterAttackToShield");
		}

		public bool isOrToCounterAttackToShield()
		{
			return isIn("counterAttackToShield") || isNextIn("counterAttackToShield");
		}

		public bool IsBeAttacked()
		{
			return isIn("beAttackedA", "beAttackedB");
		}

		public bool IsFellDown()
		{
			return isIn("fellDown");
		}

		public bool IsPraying()
		{
			return isIn("pray");
		}

		public bool IsRevive()
		{
			return isIn("revive");
		}

		/// <summary>
		/// Length in seconds of the special action being played.
		/// </summary>
		public float GetSpecialActionLength()
		{
			UpdateStateInfo();
			return cur_stateInfo.length;
		}

		public float GetCounterAttackLength()
		{
			UpdateStateInfo();
			return cur_stateInfo.length;
		}

		#endregion

		#region moving

		/// <summary>
		/// Walks from idle or run; true while the hero may walk this frame.
		/// </summary>
		public bool move()
		{
			return toMovingState("move");
		}

		public void run()
		{
			toMovingState("run");
		}

		bool toMovingState(string state)
		{
			UpdateStateInfo();
			if (animator.IsInTransition(0))
			{
				return false;
			}
			if (isIn(state))
			{
				return true;
			}
			if (isIn("idle", "move", "run"))
			{
				play(state);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Stops walking or running; true once the hero stands.
		/// </summary>
		public bool idle()
		{
			UpdateStateInfo();
			if (isIn("idle"))
			{
				return true;
			}
			if (animator.IsInTransition(0))
			{
				return false;
			}
			if (isIn("move", "run"))
			{
				play("idle");
				return true;
			}
			return false;
		}

		public void SyncToIdle()
		{
			if (isIn("move", "run"))
			{
				play("idle");
			}
		}

		public bool jump()
		{
			if (!isFree())
			{
				return false;
			}
			play("jump");
			return true;
		}

		public void jump_to_move()
		{
			play("move");
		}

		public void jump_to_idle()
		{
			play("idle");
		}

		#endregion

		#region attacks

		/// <summary>
		/// Starts the combo from standing or walking, or chains its next attack once the current
		/// one has played comboTime of its length; true when an attack was started.
		/// </summary>
		public bool attackA()
		{
			UpdateStateInfo();
			if (isFree())
			{
				animator.CrossFade("Base Layer.attack." + combo[0], 0.05f);
				return true;
			}
			int index = comboIndex();
			if (index >= 0 && index < combo.Length - 1 && cur_stateInfo.normalizedTime >= comboTime && !animator.IsInTransition(0))
			{
				animator.CrossFade("Base Layer.attack." + combo[index + 1], 0.05f);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The special attack of the weapon, from standing, walking or a combo attack.
		/// </summary>
		public bool SP_Attack()
		{
			if (animator.IsInTransition(0))
			{
				return false;
			}
			if (isIn("idle", "move", "run") || isCommonAttack())
			{
				play("specialAction");
				return true;
			}
			return false;
		}

		public bool skill()
		{
			if (!isFree())
			{
				return false;
			}
			play("skill");
			return true;
		}

		public void Jump_Attack()
		{
			if (isIn("jump"))
			{
				play("jump_attack");
			}
		}

		public void CounterAttack()
		{
			play("counterAttack");
		}

		public void CounterAttackAA()
		{
			play("counterAttackAA");
		}

		public void CounterAttackToShield()
		{
			play("counterAttackToShield");
		}

		/// <summary>
		/// The bow's dodging shot, faded in over fade seconds.
		/// </summary>
		public void BowDodgeAtk(float fade)
		{
			animator.CrossFade("bowDodgeAtk", fade);
		}

		#endregion

		#region other states

		/// <summary>
		/// Hit reaction: even hit counts play beAttackedA, odd ones beAttackedB.
		/// </summary>
		public void beAttacked(int times)
		{
			play(times % 2 == 0 ? "beAttackedA" : "beAttackedB");
		}

		public void fellDown()
		{
			play("fellDown");
		}

		public void die()
		{
			play("die");
		}

		public void Revive()
		{
			play("revive");
		}

		public void Pray()
		{
			play("pray");
		}

		public void StopPray()
		{
			if (isIn("pray"))
			{
				play("idle");
			}
		}

		public void Trapped()
		{
			play("trapped");
		}

		public void DrinkPotion()
		{
			play("drinkPotion");
		}

		public void ActiveItem()
		{
			play("activeItem");
		}

		public void SetIntParament(string name, int value)
		{
			animator.SetInteger(name, value);
		}

		public void SetBoolParament(string name, bool value)
		{
			animator.SetBool(name, value);
		}

		/// <summary>
		/// Gives a state another clip (a weapon's own swing, a death under control); the clip is
		/// kept for the state.
		/// </summary>
		public void ChangeStateClip(string state, AnimationClip clip)
		{
			stateClips[state] = clip;
			// The state plays the clip given (the weapon's skill) through the animator's override controller.
			AnimatorOverrideController ovrdCtrl = animator.runtimeAnimatorController as AnimatorOverrideController;
			if (ovrdCtrl != null)
			{
				ovrdCtrl[state] = clip;
			}
		}

		#endregion
	}
}
