namespace Solvenex
{
	/// <summary>
	/// The boss AI of the bloody yaksha; its own behaviour is not among these files, so it acts as the boss base does.
	/// </summary>
	public class AI_Boss_Bloody_Yaksha : BossAI
	{
	}
}
