using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
	/// <summary>
	/// Plays a monster's states on its Animator and answers which state it is in. The states sit on
	/// "Base Layer" under their plain names (idle, move, run, attack0..3, skill, born, die, ...).
	/// The owner writes the current state into the monster's network state; the other clients
	/// follow it.
	/// </summary>
	public class MonsterAnim : MonoBehaviour
	{
		/// <summary>
		/// Cross-fade time of every state change, in seconds.
		/// </summary>
		protected const float fadeTime = 0.1f;

		public Animator animator;
		[NonSerialized]
		public AnimatorStateInfo cur_stateInfo;
		[NonSerialized]
		public AnimatorStateInfo next_stateInfo;

		protected Monster monster;
		private Dictionary<string, AnimationClip> stateClips = new Dictionary<string, AnimationClip>();

		protected virtual void Awake()
		{
			if (animator == null)
			{
				animator = GetComponent<Animator>();
			}
			monster = GetComponent<Monster>();
		}

		protected virtual void Start()
		{
			if (animator == null)
			{
				animator = GetComponent<Animator>();
			}
			UpdateCurrentStateInfo();
		}

		protected virtual void Update()
		{
			UpdateCurrentStateInfo();
			if (monster == null || !monster.isHasPun || !monster.photonView.isActived)
			{
				return;
			}
			CreatureStatePun state = monster.entity_state as CreatureStatePun;
			if (state == null)
			{
				return;
			}
			if (monster.IsOwner)
			{
				state.animator_cur_state = cur_stateInfo.fullPathHash;
			}
			else if (state.animator_cur_state != 0 && state.animator_cur_state != cur_stateInfo.fullPathHash && !animator.IsInTransition(0))
			{
				animator.CrossFade(state.animator_cur_state, fadeTime);
			}
		}

		protected void UpdateCurrentStateInfo()
		{
			cur_stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			next_stateInfo = animator.GetNextAnimatorStateInfo(0);
		}

		static int hash(string state)
		{
			return Animator.StringToHash("Base Layer." + state);
		}

		bool isIn(string state)
		{
			return cur_stateInfo.fullPathHash == hash(state);
		}

		bool isIn(params string[] states)
		{
			UpdateCurrentStateInfo();
			foreach (string state in states)
			{
				if (isIn(state))
				{
					return true;
				}
			}
			return false;
		}

		void play(string state)
		{
			animator.CrossFade(state, fadeTime);
		}

		#region state questions

		public bool isNotInState(string state)
		{
			return !isIn(new string[] { state });
		}

		/// <summary>
		/// An attack may start from standing, walking or running.
		/// </summary>
		public bool isCanAtk()
		{
			return isIn("idle", "move", "run");
		}

		public bool isCanSkill()
		{
			return isIn("idle", "move", "run");
		}

		public bool isAttacking()
		{
			return isIn("attack0", "attack1", "attack2", "attack3", "skill", "skillA", "skillB", "skillC", "dashAttack");
		}

		public bool isRun()
		{
			return isIn("run");
		}

		public bool IsIdle()
		{
			return isIn("idle");
		}

		public bool IsMoving()
		{
			return isIn("move", "run");
		}

		public bool isBeAttacked()
		{
			return isIn("beAttackedA", "beAttackedB");
		}

		public bool IsBeAttacked()
		{
			return isBeAttacked();
		}

		public bool isBeKnockedDown()
		{
			return isIn("beKnockedDown");
		}

		public bool IsInDeadAnim()
		{
			return isIn("die");
		}

		#endregion

		#region moving

		/// <summary>
		/// Starts walking from idle or run; true while the monster may walk this frame.
		/// </summary>
		public bool move()
		{
			return toMovingState("move");
		}

		/// <summary>
		/// Starts running from idle or move; true while the monster may run this frame.
		/// </summary>
		public bool run()
		{
			return toMovingState("run");
		}

		bool toMovingState(string state)
		{
			UpdateCurrentStateInfo();
			if (animator.IsInTransition(0))
			{
				return false;
			}
			if (isIn(state))
			{
				return true;
			}
			if (isIn("idle") || isIn("move") || isIn("run"))
			{
				play(state);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Stops walking or running.
		/// </summary>
		public void idle()
		{
			UpdateCurrentStateInfo();
			if (animator.IsInTransition(0))
			{
				return;
			}
			if (isIn("move") || isIn("run"))
			{
				play("idle");
			}
		}

		/// <summary>
		/// Moves while playing another attack state instead of move: true while in it, started
		/// from idle, move or run.
		/// </summary>
		public bool otherAttack(string state)
		{
			return toMovingState(state);
		}

		public void SyncToMove()
		{
			UpdateCurrentStateInfo();
			if (isIn("idle"))
			{
				play("move");
			}
		}

		public void SyncToIdle()
		{
			UpdateCurrentStateInfo();
			if (isIn("move") || isIn("run"))
			{
				play("idle");
			}
		}

		#endregion

		#region playing states

		/// <summary>
		/// Not over the death: a monster's die state is its last (a tumour spider's fuse, lit again
		/// during its burst, still goes off once its burst has ended it).
		/// </summary>
		public void attack0()
		{
			if (IsInDeadAnim())
			{
				return;
			}
			play("attack0");
		}

		public void attack1()
		{
			play("attack1");
		}

		public void attack2()
		{
			play("attack2");
		}

		public void attack3()
		{
			play("attack3");
		}

		/// <summary>
		/// Starts the skill; true when it started (false while it already plays).
		/// </summary>
		public bool skill()
		{
			if (!isNotInState("skill"))
			{
				return false;
			}
			play("skill");
			return true;
		}

		public void skillA()
		{
			play("skillA");
		}

		public void skillB()
		{
			play("skillB");
		}

		public void skillC()
		{
			play("skillC");
		}

		public void dashAttack()
		{
			play("dashAttack");
		}

		/// <summary>
		/// Turns the given state (e.g. a charge played as talking) into the dash attack.
		/// </summary>
		public void dashAttackInAnim(string state)
		{
			if (!isNotInState(state))
			{
				play("dashAttack");
			}
		}

		public void born()
		{
			animator.Play("born", 0, 0f);
		}

		public void unactivated()
		{
			animator.Play("unactivated", 0, 0f);
		}

		public void discover()
		{
			play("discover");
		}

		public void die()
		{
			play("die");
		}

		public void Talking()
		{
			play("talking");
		}

		public void EventRun()
		{
			animator.Play("run", 0, 0f);
		}

		/// <summary>
		/// Hit reaction: even hit counts play beAttackedA, odd ones beAttackedB.
		/// </summary>
		public virtual void beAttackedA(int times)
		{
			UpdateCurrentStateInfo();
			if (times % 2 == 0)
			{
				play("beAttackedA");
			}
			else
			{
				play("beAttackedB");
			}
		}

		public void beKnockedDown()
		{
			play("beKnockedDown");
		}

		public void SetIntParament(string name, int value)
		{
			animator.SetInteger(name, value);
		}

		/// <summary>
		/// Gives a state another clip (e.g. a death that loops); the clip is kept for the state.
		/// </summary>
		public void ChangeStateClip(string state, AnimationClip clip)
		{
			stateClips[state] = clip;
		}

		#endregion
	}
}
