namespace Solvenex
{
	/// <summary>
	/// The goblin bomber's animator: besides a monster's states it picks up a bomb, walks with it
	/// (move_sp), loads it into the mortar or throws it.
	/// </summary>
	public class Anim_Goblin_Bomber : MonsterAnim
	{
		/// <summary>
		/// True while the bomb is in hand: picked up, standing or walking with it.
		/// </summary>
		public bool isHoldBomb()
		{
			return !isNotInState("pick") || !isNotInState("idle_sp") || !isNotInState("move_sp");
		}

		public void pick()
		{
			animator.CrossFade("pick", fadeTime);
		}

		/// <summary>
		/// Walks with the bomb in hand; true while the bomber may move this frame.
		/// </summary>
		public bool move_sp()
		{
			if (animator.IsInTransition(0))
			{
				return false;
			}
			if (!isNotInState("move_sp"))
			{
				return true;
			}
			if (isHoldBomb())
			{
				animator.CrossFade("move_sp", fadeTime);
				return true;
			}
			return false;
		}

		public void mortar()
		{
			animator.CrossFade("mortar", fadeTime);
		}

		public void throw_()
		{
			animator.CrossFade("throw", fadeTime);
		}
	}
}
