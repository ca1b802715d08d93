// Stand-in for TeamUtility Input Manager (TeamUtility.IO): the namespace the game's files name; the game calls none of its members.
namespace TeamUtility.IO
{
	public static partial class InputManager { }
}
