// Stand-in for Photon (PUN classic): PhotonAnimatorView, which plays the owner's Animator on the other clients.
using UnityEngine;

/// <summary>Observed by its object's PhotonView (listed in its ObservedComponents, as the prefab holds it): the owner
/// writes its Animator's base-layer state into the view's stream, and the other clients' copies play that state. (In
/// Unity the synchronised parameters move the remote controller into the owner's states; this stand-in's controllers
/// have no parameter transitions, so the state itself is sent. No parameter is read on a copy here.)</summary>
public partial class PhotonAnimatorView : MonoBehaviour
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        Animator animator = GetComponent<Animator>();
        if (stream.isWriting)
        {
            stream.SendNext(animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
            return;
        }
        int state = (int)stream.ReceiveNext();
        if (state != 0 && state != animator.GetCurrentAnimatorStateInfo(0).fullPathHash)
            animator.Play(state, 0);
    }
}
