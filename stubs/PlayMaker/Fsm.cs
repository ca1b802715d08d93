// Stand-in for PlayMaker (HutongGames.PlayMaker): the namespace the game's files name; the game calls none of its members.
namespace HutongGames.PlayMaker
{
	public partial class Fsm { }
}
