/*
 * Animation helpers for the boss, built on MonsterAnim. Hit reactions are suppressed during skill,
 * dash and attack states, and the query methods compare the stored current-state hash against
 * named Base Layer states.
 */
namespace Solvenex
{
	using UnityEngine;
	
	
	public class BossDeathLordAnim : MonsterAnim
	{
		
		/// <summary>
		/// Refreshes the state info first, so hit reactions never interrupt attacks or skills. Even
		/// hit counts play beAttackedA and odd counts play beAttackedB, each with a 0.1 s blend.
		/// </summary>
		public override void beAttackedA(int times)
		{
			this.UpdateCurrentStateInfo();
			if (this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.skill") || this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.dashAttack") || this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.attack0") || this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.attack1") || this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.attack2"))
			{
				return;
			}
			if ((times % 2) == 0)
			{
				this.animator.CrossFade("beAttackedA", 0.1f);
			}
			else
			{
				this.animator.CrossFade("beAttackedB", 0.1f);
			}
		}
		
		public void EventPainting()
		{
			// Restarts run at its first frame and updates the animator by zero time, so the pose
			// applies at once instead of on the next frame.
			this.animator.Play("run", 0, 0f);
			this.animator.Update(0f);
		}
		
		/// <summary>
		/// These checks read cur_stateInfo as last refreshed and do not refresh it themselves;
		/// IsHadBorn is true in either born or idle.
		/// </summary>
		public bool IsHadBorn()
		{
			if (this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.born") || this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.idle"))
			{
				return true;
			}
			return false;
		}
		
		public bool IsDoingAttack1()
		{
			if (this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.attack1"))
			{
				return true;
			}
			return false;
		}
		
		public bool IsDoingAttack0()
		{
			if (this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.attack0"))
			{
				return true;
			}
			return false;
		}
		
		public bool IsDoingAttack2()
		{
			if (this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.attack2"))
			{
				return true;
			}
			return false;
		}
		
		public bool IsMoving()
		{
			if (this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.move") || this.cur_stateInfo.fullPathHash == UnityEngine.Animator.StringToHash("Base Layer.run"))
			{
				return true;
			}
			return false;
		}
	}
}
