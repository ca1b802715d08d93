/*
 * On initialisation only the master client spawns a networked present through
 * PhotonNetwork.Instantiate, 0.2 units below the owner's position, so a single shared copy
 * appears; other clients run just the base setup.
 */
using UnityEngine;
using DG.Tweening;
using I2.Loc;

namespace Solvenex
{
    // ------------------------------------------------------------------ \\
    // class ChristmasPresent
    //

    public class ChristmasPresent : ExtraObjInNet
    {
        public GameObject present_prefab;//礼物预制体

        private bool isOver;

        protected override void Start()
        {
            base.Start();
        }

        //一次性型技能对其所有者效果可以写在组件继承类里
        protected override void InitExtraObj()
        {
            base.InitExtraObj();
            if (!PhotonNetwork.isMasterClient)
                return;

            Vector3 pos = owner_net.transform.position;
            pos.y -= 0.2f;

            PhotonNetwork.Instantiate(present_prefab.name, pos, Quaternion.identity, 0);

        }
    }
}
