/*
 * Turns souls collected after pickup into crystals. PickUp records the owner's current soul count
 * as a baseline, and Update, on the master client only, compares the bag's count against that
 * baseline. Each time the gap reaches trigger_interval, a crystal is spawned over the network at
 * the owner's feet. An RPC then tells every client to show the trigger effect.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 邪祟收集瓶
    /// 每收集一定数量的魂后产出一个邪祟碎片。
    /// </summary>
    public class EvilCollectionBottle : PropTreasure
    {

        public int trigger_interval;
        public GameObject SoulsCrystal_prefab;
        public GameObject trigger_effect_prefab;
        /// <summary>
        /// The baseline is advanced by trigger_interval rather than set to the current count, so
        /// surplus souls carry over. For example, with a baseline of 30, an interval of 10 and 55
        /// souls, crystals spawn on two frames (baseline 40, then 50), and 5 souls stay pending.
        /// </summary>
        private int owner_souls_last_trigger = 0;

        private BagSystem owner_bag;

        protected override void PickUp()
        {
            base.PickUp();
            if (props.owner == null)
            {
                return;
            }
            owner_bag = ddSystem.bagMgr.GetBagSystem(props.owner.NetId);
            owner_souls_last_trigger = owner_bag.GetSoul();
        }

        private void Update()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            if (!props.isPickup)
            {
                return;
            }
            if (props.owner == null)
            {
                return;
            }
            if (owner_bag == null)
            {
                return;
            }
            // At most one crystal spawns per frame. With trigger_interval 0, the check passes
            // every frame while the count stays at or above the baseline.
            if (owner_bag.GetSoul() - owner_souls_last_trigger >= trigger_interval)
            {
                owner_souls_last_trigger += trigger_interval;
                bornEvilCrystal();
            }
        }

        private void bornEvilCrystal()
        {
            if (!PhotonNetwork.isMasterClient) {
                return;
            }
            Vector3 pos = props.owner.transform.position;
            pos.y -= 0.05f;
            GameObject obj = PhotonNetwork.Instantiate(this.SoulsCrystal_prefab.name, pos, Quaternion.identity, 0).gameObject;
            obj.transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;
            obj.GetComponent<DropEntity>().Drop(pos);
            photonView.RPC("OnEventTriigerEffect", PhotonTargets.All);
            
        }

        [PunRPC]
        protected void OnEventTriigerEffect()
        {
            if (props.owner.IsOwner) {
                PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
            }
            
            GameObject effect = ddSystem.effectsMgr.getEffectByName(this.trigger_effect_prefab.name);
            effect.transform.parent = props.owner.transform.Find("noumenon");
            Vector3 pos = props.owner.transform.position;
            // Lifts the effect by the noumenon child's local height minus BodyHeight and puts it
            // 0.1 further along z.
            pos.y += props.owner.transform.Find("noumenon").localPosition.y - props.owner.BodyHeight;
            pos.z += 0.1f;
            effect.transform.position = pos;
        }
    }
}
