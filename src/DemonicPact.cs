/*
 * Gives the owner two extra lives through death notifications: the owner's first death turns them
 * into a demon, the second restores the hero, and later deaths are not handled because the item
 * unsubscribes after the second. PickUp subscribes to the character-dead subject and OnDestroy
 * unsubscribes. Each revival sets isCanGameOver to false at once and runs its effect in a
 * coroutine three seconds later, with the owner-only calls made only on the owning client.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Demonic pact 恶魔契约
    /// 英雄死亡，变身恶魔重生
    /// </summary>
    public class DemonicPact : PropTreasure, Observer
    {
        /// <summary>
        /// Passed unchanged to becomeDemon when the first revival runs.
        /// </summary>
        public float revive_hp_percent = 1f;
        /// <summary>
        /// isUsed marks the demon revival as spent and isHadReBorn marks the hero recovery as
        /// spent, so the two revivals run in that order.
        /// </summary>
        private bool isUsed;
        private bool isHadReBorn;
        public bool IsUsed
        {
            get { return isUsed; }
        }

        protected override void PickUp()
        {
            base.PickUp();
            CharacterDeadSub.GetInstance().addObserver(this);
        }
        private void OnDestroy()
        { 
            ClearSelfFromSub();
        }
        public void ClearSelfFromSub()
        {
            CharacterDeadSub.GetInstance().removeObserver(this);
        }

        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.CharacterDead:
                    {
                        if (props.owner == null)
                        {
                            return;
                        }
                        CharacterDeadInfo info = (CharacterDeadInfo)obEvent.obj;
                        BeAttacked(info.theDead);

                    }
                    break;
                default:
                    break;
            }
        }
        private void BeAttacked(Transform character)
        {
            // Deaths are matched to the owner by transform name alone.
            if (!character.name.Equals(props.owner.transform.name)) {
                return;
            }
            if (! isUsed) {
     
                Debug.LogWarning("DemonicPact BeAttacked");
                 // When the bag holds an ArmletOfLife that is not yet used, this death is left to
                 // it and nothing is marked here; the pact acts only once the armlet is used or
                 // absent.
                 Item item = ddSystem.bagMgr.GetBagSystem(props.owner.NetId).GetTreasureByType(Props.TreasureCategory.ArmletOfLife);
                 if (item != null) {
                     ArmletOfLife armletOfLife = item.GetComponent<ArmletOfLife>();
                     if (! armletOfLife.IsUsed) {
                         return;
                     }
                 }
                isUsed = true;
                props.owner.isCanGameOver = false;
                StartCoroutine(BecomeDemon());
            } else if(!isHadReBorn) {
                isHadReBorn = true;
                props.owner.isCanGameOver = false;
                StartCoroutine(RecoverHero());
                // Unsubscribes right away, so no third death reaches this item.
                CharacterDeadSub.GetInstance().removeObserver(this);
            }

        }

        IEnumerator RecoverHero()
        {
            yield return new WaitForSeconds(3);
            Debug.Log("RecoverHero");
            
            if (props.owner.IsOwner) {
                PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
                
                props.owner.DemonRecoverHero();
            }
        }

        IEnumerator BecomeDemon()
        {
            yield return new WaitForSeconds(3);
            Debug.Log("become demon");
            if (props.owner.IsOwner) {
                PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
                
                props.owner.becomeDemon(revive_hp_percent);
            }
            // Unlike the owner-only demon change above, this runs on every client, and it then
            // stops any CloakOfShadows in the bag from producing phantoms.
            props.owner.IgnoreInput(false);
            Item cloak = ddSystem.bagMgr.GetBagSystem(props.owner.NetId).GetTreasureByType(Props.TreasureCategory.CloakOfShadows);
            if (cloak != null) {
                CloakOfShadows cloakOfShadows = cloak.GetComponent<CloakOfShadows>();
                if (cloakOfShadows != null) {
                    cloakOfShadows.StopProducePhantom();
                }
            }

        }

    }
}
