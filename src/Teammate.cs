namespace Solvenex
{
	/// <summary>
	/// A hero of the party that a TeammateAI plays instead of a player. It can be turned into an
	/// animal (TeammateAnimal) or a wolf (TeammateWereWolf) for a while.
	/// </summary>
	public class Teammate : HeroBase
	{
		/// <summary>
		/// True while an animal form stands in for the teammate.
		/// </summary>
		public bool IsAnimal { get; set; }
	}
}
