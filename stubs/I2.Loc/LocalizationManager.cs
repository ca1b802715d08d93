// Stand-in for I2 Localization (I2.Loc): the namespace the game's files name; the game calls none of its members.
namespace I2.Loc
{
	public static partial class LocalizationManager { }
}
