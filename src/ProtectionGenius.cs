/*
 * Genius that may heal its hero whenever the effective stage changes. It subscribes on Start,
 * remembers the hero from TakeEffect, and on each stage-change event rolls against addHpProb for
 * its level before restoring recover_hp_percent of max HP. It unsubscribes when destroyed.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using System.Collections.Generic;


namespace Solvenex
{
    /**
     * 圣光
     * 有概率恢复自身少量生命
     * */
    public class ProtectionGenius : Genius,Observer
    {
        public int recover_hp_percent = 5;
        public List<int> addHpProb;

        private Hero owner;

        protected override void Start()
        {
            base.Start();

            EffectiveStageChangeSub.GetInstance().addObserver(this);
        }

        [DoNotRename]
        public override void TakeEffect(Hero h)
        {
            base.TakeEffect(h);
            owner = h;
        }

        public void onNotify(ObEvent obEvent)
        {
            switch (obEvent.type)
            {
                case ObEventType.EffectiveStageChange:
                    // Events that arrive before TakeEffect has supplied a hero are ignored.
                    if(owner == null)
                    {
                        return;
                    }

                    Trigger();
                    break;
            }
        }
        void OnDestroy()
        {
            ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            EffectiveStageChangeSub.GetInstance().removeObserver(this);
        }
        private void Trigger()
        {
            if (owner.IsOwner)
            {
                int prob = UnityEngine.Random.Range(0, 100);
                // Range(0, 100) yields 0 to 99, so an entry of 30 heals on 30 of 100 rolls; Level
                // must be at least 1 for the index.
                if (prob < addHpProb[Level - 1])
                {
                    // For example, maxHp 400 at 5 percent heals 20; fractions are truncated.
                    int addHpValue = (int)(owner.propertiesInspector.maxHp * recover_hp_percent / 100.0f);
                    owner.RecoverHp(addHpValue);
                }
            }
        }
    }
}
