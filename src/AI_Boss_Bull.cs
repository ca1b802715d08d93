namespace Solvenex
{
	/// <summary>
	/// The boss AI of the fire-hoofed bull; its own behaviour is not among these files, so it acts
	/// as the boss base does. The Spring Festival variant is marked on its prefab.
	/// </summary>
	public class AI_Boss_Bull : BossAI
	{
		public bool isChineseSpringFestivalBull;
	}
}
