namespace Solvenex
{
	/// <summary>
	/// The boss AI of the evil earl's second phase; its own behaviour is not among these files,
	/// so it acts as the boss base does. Its crystals draw just behind or in front of it, by its
	/// sort order.
	/// </summary>
	public class AI_Boss_EvilEarl_P2 : BossAI
	{
		public int sort_order;
	}
}
