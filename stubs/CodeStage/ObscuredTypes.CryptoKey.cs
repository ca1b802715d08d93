// Stand-in for Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): the crypto key setters. The stand-ins keep
// plain values, so a new key changes nothing they hold.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public partial struct ObscuredInt
	{
		public static void SetNewCryptoKey(int newKey) { }
	}

	public partial struct ObscuredFloat
	{
		public static void SetNewCryptoKey(int newKey) { }
	}

	public partial struct ObscuredBool
	{
		public static void SetNewCryptoKey(byte newKey) { }
	}
}
