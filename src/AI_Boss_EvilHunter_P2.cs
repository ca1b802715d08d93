namespace Solvenex
{
	/// <summary>
	/// The boss AI of the second phase of the evil hunter; its own behaviour is not among these files, so it acts as the boss base does.
	/// </summary>
	public class AI_Boss_EvilHunter_P2 : BossAI
	{
	}
}
