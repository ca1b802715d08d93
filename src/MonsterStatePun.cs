using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	/// <summary>
	/// The network state of a monster: a creature's state, taken over when the monster wakes.
	/// </summary>
	[DoNotUseClassForFakeCode]
	[DoNotObfuscateClass]
	[DoNotObfuscateMethodBody]
	public class MonsterStatePun : CreatureStatePun
	{
		public MonsterStatePun()
		{
		}

		public MonsterStatePun(EntityStatePun entity_state) : base(entity_state)
		{
		}
	}
}
