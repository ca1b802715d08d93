/*
 * Talent that gives benefits through NPC-related rules. A Treature talent lets its hero buy for
 * free. A Weapon talent, on each stage change seen by the master client, hands the owner one
 * bomb-category active prop. The prop is taken from the props manager and checked against bag
 * space. It is then given by a coroutine that waits until the prop reports ready.
 */
using Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class NpcGivePropsGenius : Genius, Observer
    {
        private Hero owner;
        public NPCType type;
        private DDSystem ddSystem;
        private int giveActivedPropsNum = 1;


        protected override void Start()
        {
            base.Start();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            // Only Weapon talents subscribe, so other types do not reach GiveActivedProp.
            if (type == NPCType.Weapon)
            {
                EffectiveStageChangeSub.GetInstance().addObserver(this);
            }
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        public override void TakeEffect(Hero h)
        {
            base.TakeEffect(h);

            owner = h;
            if (type == NPCType.Treature)
            {
                owner.IsFreeToBuy = true;
            }
        }

        public void onNotify(ObEvent obEvent)
        {
            ObEventType t = obEvent.type;

            switch (t)
            {
                // 进入下一关
                case ObEventType.EffectiveStageChange:
                    if (!PhotonNetwork.isMasterClient)
                    {
                        return;
                    }
                    GiveActivedProp();
                    break;
            }
        }

        void GiveActivedProp()
        {
            if (owner == null)
            {
                // Without a hero from TakeEffect, falls back to a hero whose IsOwner is set; if
                // several match, the last one wins.
                foreach (var item in ddSystem.heros)
                {
                    if (item.IsOwner)
                    {
                        owner = item;
                    }
                }
            }

            List<Props> props = ddSystem.propsMgr.GetActivedPropsByType(Props.ActiveCategory.Bomb);

            BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(owner.NetId);
            // Stops if the owner's bag cannot take giveActivedPropsNum more of the first prop.
            if (bagSystem.IsItemFull(props[0], giveActivedPropsNum))
            {
                return;
            }

            for (int i = 0; i < giveActivedPropsNum; i++)
            {
                Props prop = props[i];
                StartCoroutine(DelayGiveProp(prop));
            }
        }

        private void OnDestroy()
        {
            ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            EffectiveStageChangeSub.GetInstance().removeObserver(this);
        }

        IEnumerator DelayGiveProp(Props drop_props)
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);

                // Polls every half second and ends only after the prop exists and reports ready.
                // It then gives the prop to the owner's network id on the server, without a
                // pickup.
                if (drop_props != null && drop_props.IsReadyForEachClients_AlwaysTrueOnOthers)
                {
                    drop_props.GetWithoutPickOnServer(owner.NetId);
                    break;
                }
            }
        }
    }
}
