// Stand-in for the Spine runtime (Spine): the namespace the game's files name; the game calls none of its members.
namespace Spine
{
	public partial class Skeleton { }
}
