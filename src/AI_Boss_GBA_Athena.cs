namespace Solvenex
{
	/// <summary>
	/// The boss AI of Athena, who fights beside the adventurer; its own behaviour is not among these files, so it acts as the boss base does.
	/// </summary>
	public class AI_Boss_GBA_Athena : BossAI
	{
	}
}
