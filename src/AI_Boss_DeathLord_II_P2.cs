namespace Solvenex
{
	/// <summary>
	/// The boss AI of the death lord's second phase. It waits until the first phase hands over
	/// and starts it; its own fighting is not among these files.
	/// </summary>
	public class AI_Boss_DeathLord_II_P2 : BossAI
	{
		private bool isStartAI;

		public bool isHadStartAI()
		{
			return isStartAI;
		}

		public void startAI()
		{
			isStartAI = true;
			delay_ai_timer = 0;
		}
	}
}
