// Stand-in for PoolManager (PathologicalGames): the namespace the game's files name; the game calls none of its members.
namespace PathologicalGames
{
	public static partial class PoolManager { }
}
