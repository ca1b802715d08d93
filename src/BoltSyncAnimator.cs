/*
 * While this client owns the view, it watches each animator's layer-0 state and broadcasts an RPC
 * with the animator's list index and new state hash whenever the state changes. Other clients play
 * that state on the animator at the same index, so every client's list must be in the same order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{
    /// 这个脚本在怪物和英雄和轨迹上，动画状态改变时同步动画状态
    public class BoltSyncAnimator : Photon.MonoBehaviour
    {
	    public Animator sync_animator;

        public List<Animator> sync_animator_list;

        List<int> lastFrame_action_list;

        void Awake()
        {
            // An empty list falls back to this object's own Animator.
            if (sync_animator_list.Count <= 0)
            {
                sync_animator_list.Add( GetComponent<Animator>() );
            }
            if (sync_animator == null)
            {
                sync_animator = GetComponent<Animator>();
            }

            lastFrame_action_list = new List<int>();

            foreach (Animator animator in sync_animator_list)
            {
                // Index-aligned with sync_animator_list and seeded with the current states, so the
                // first Update sends nothing.
                lastFrame_action_list.Add(animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
            }
        }

        void Start()
        {
            transform.name = transform.name.Replace("(Clone)", string.Empty);
        }

        void Update()
        {
            if (!photonView.isActived)
            {
                return;
            }

            if (!photonView.isActiveAndEnabled)
            {
                return;
            }

            if (sync_animator == null)
            {
                return;
            }
            if (!photonView.isMine)
            {
                return;
            }
            for (int i = 0; i < sync_animator_list.Count; i++ )
            {
                Animator currentAnim = sync_animator_list[i];
                // States are skipped during a transition, so only a settled state is broadcast and
                // recorded.
                if (currentAnim.IsInTransition(0))
                {
                    continue;
                }
                AnimatorStateInfo state = currentAnim.GetCurrentAnimatorStateInfo(0);
                if (state.fullPathHash != lastFrame_action_list[i])
                {
                    photonView.RPC("OnEvnetSyncAnim", PhotonTargets.All, i, state.fullPathHash);
                }
                lastFrame_action_list[i] = state.fullPathHash;
            }
        }

        [PunRPC]
        protected void OnEvnetSyncAnim(int animator_index, int action)
        {
            // The RPC also reaches the sender, which ignores it.
            if (!photonView.isMine)
            {
                sync_animator_list[animator_index].Play(action);
            }
        }
    }
}
