// Stand-in for DOTween (DG.Tweening): the namespace the game's files name; the game calls none of its members.
namespace DG.Tweening
{
	public static partial class DOTween { }
}
