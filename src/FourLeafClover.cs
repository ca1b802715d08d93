/*
 * Gives a chance of an extra chest on each effective stage change. PickUp registers the item on
 * the owner as fourLeafClover and subscribes to the stage-change subject. Each notification rolls
 * once and may set the owner's IsCanBornOtherChest. Trigger only raises the passive-trigger event
 * on the owning client.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Four leaf clover 四叶草
    /// 进入新关卡时有一定概率额外出现宝箱。
    /// </summary>
    public class FourLeafClover : PropTreasure, Observer
    {
        public int drop_chest_percent = 25;

        protected override void PickUp()
        {
            base.PickUp();
            props.owner.fourLeafClover = this;
            EffectiveStageChangeSub.GetInstance().addObserver(this);
        }

        public void onNotify(ObEvent obEvent)
        {
            if (props.owner == null)
            {
                Debug.LogWarning("props owner === null");
                return;
            }
            switch (obEvent.type)
            {
                case ObEventType.EffectiveStageChange:
                    if (props.owner == null)
                    {
                        return;
                    }
                    // Rolls from props.Sync_Seed so that clients with the same seed agree, lets
                    // the owning side store the next seed, and then restores the global Random
                    // state. With drop_chest_percent 25, rolls 0 to 24 succeed.
                    UnityEngine.Random.State origianl_state = UnityEngine.Random.state;
                    UnityEngine.Random.InitState(props.Sync_Seed);
                    int rnd = UnityEngine.Random.Range(0, 100);
                    if (props.IsOwner) {
                        props.Sync_Seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
                    }
                    UnityEngine.Random.state = origianl_state;
                    if (rnd < drop_chest_percent) {
                        // This flag is only ever set to true here.
                        props.owner.IsCanBornOtherChest = true;
                    }
                    break;
                default:
                    break;
            }
        }

        public void ClearSelfFromSub()
        {
            EffectiveStageChangeSub.GetInstance().removeObserver(this);
        }

        private void OnDestroy()
        {
            ClearSelfFromSub();
        }

        public void Trigger()
        {
            if (props.owner.IsOwner) {
                PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
            }
        }
    }
}
