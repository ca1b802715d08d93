// Stand-in for Opsive Third Person Controller (Opsive.ThirdPersonController): the namespace the game's files name; the game calls none of its members.
namespace Opsive.ThirdPersonController
{
	public partial class RigidbodyCharacterController { }
}
