/*
 * Gives the owner's attacks a chance to become critical. PickUp subscribes to attack events, and
 * each attack by the owner that is not already critical rolls once. A successful roll starts a
 * half-second cooldown, counted down in Update, during which every notification is ignored. It
 * also marks the AttackInfo critical and attaches an effect to the owner.
 */
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Eye patch 眼罩
    /// 固定概率，英雄攻击造成的伤害翻倍。
    /// </summary>
    public class Eyepatch : PropTreasure, Observer
    {
        public float critical_pro = 10;
        /// <summary>
        /// Seconds left in the cooldown; onNotify ignores events until this reaches zero or below.
        /// </summary>
        private float canEffect_timer;
        const float canEffect_interval = 0.5f;

        protected override void Start()
        {
            base.Start();
            
        }


        // Update is called once per frame
        void Update()
        {
            if (canEffect_timer > 0) {
                canEffect_timer -= Time.deltaTime;           
            }
        }

        private void OnDestroy() 
        {
            ClearSelfFromSub();
        } 

        public void ClearSelfFromSub()
        {
            CharacterAttackSub.GetInstance().removeObserver(this);
        }

        protected override void PickUp()
        {
            base.PickUp();
            
            CharacterAttackSub.GetInstance().addObserver(this);
        }
        public void onNotify(ObEvent obEvent)
        {
            if (canEffect_timer > 0) {
                return;
            }
            switch (obEvent.type)
            {
                case ObEventType.CharacterAttack:
                    if (props.owner == null)
                    {
                        return;
                    }
                    AttackInfo attackInfo = (AttackInfo)obEvent.obj;

                    CriticalCalcul(attackInfo);
                    break;
                default:
                    break;
            }
        }
        private void CriticalCalcul(AttackInfo attackInfo)
        {
            if (attackInfo.attacker == null)
            {
                return;
            }
            if (props.owner == null)
            {
                return;
            }
            if (attackInfo.attacker.name != props.owner.transform.name)
            {
                return;
            }
            if (!attackInfo.isCritial)
            {
                // The roll uses props.Sync_Seed instead of the global stream, so every client
                // seeded with the same value draws the same number. The owning side then stores
                // the next seed from that sequence. The global Random state is restored afterwards
                // so that other users of Random continue their own sequence.
                UnityEngine.Random.State origianl_state = UnityEngine.Random.state;
                UnityEngine.Random.InitState(props.Sync_Seed);
                int rnd=UnityEngine.Random.Range(0, 100);
                if (props.IsOwner) {
                    props.Sync_Seed = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue - 1);
                }
                UnityEngine.Random.state = origianl_state;

                // With critical_pro 10, rolls 0 to 9 out of the 0 to 99 range succeed, a 10
                // percent chance.
                if (rnd < this.critical_pro)
                {  
                    canEffect_timer = canEffect_interval;

                    attackInfo.isCritial = true;

                    if (props.owner.IsOwner) {
                        PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
                    }
                    
                    GameObject eyeEffect = ddSystem.effectsMgr.getEffectByName("eyepatch_effect");

                    eyeEffect.transform.parent = props.owner.transform;

                    // Placed at the owner's origin, slightly forward on z.
                    eyeEffect.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                }
            }  
        }
    }
}
