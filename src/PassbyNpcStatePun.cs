using OPS.Obfuscator.Attribute;

namespace Solvenex
{
	/// <summary>
	/// The network state of a passer-by NPC: whether it may drop its reward, has dropped it, has
	/// been given what it asked for, which item it asks for and which kind of request it makes.
	/// </summary>
	[DoNotUseClassForFakeCode]
	[DoNotObfuscateClass]
	[DoNotObfuscateMethodBody]
	public class PassbyNpcStatePun
	{
		public bool isCanDropItem;

		public bool isHadDropItem;

		public bool isHadGetItem;

		public int askItemIndex;

		public int giveItemType;
	}
}
