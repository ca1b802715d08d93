/*
 * Skill object that sets its damage from the owner's attack and listens for character attack
 * events during its 3-second life. Only on the master client, the owner's first hit on a living
 * monster within the first 0.6 seconds plays a hit particle. That hit also drops coin_num coins,
 * plus one more on a coin flip, 1.8 units ahead of the object. Later hits are ignored, and
 * destroying the object unregisters it.
 */
using System;
using UnityEngine;

namespace Solvenex
{
    public class Skill_Wallet_Atk:ExtraObjInNet,Observer
    {
        public int coin_num;

        public float damage_factor;
        public ParticleSystem hit_ps;

        /// <summary>
        /// Hit window in seconds; Update counts it down and onNotify ignores events once it is
        /// negative.
        /// </summary>
        private float duration_timer = 0.6f;
        private bool isOver;

        protected override void Start() 
        {
            base.Start();
            
        }

        protected override void Update() 
        {
            base.Update();
            if (duration_timer >= 0f)
            {
                duration_timer -= Time.deltaTime;
            }
        }

        protected override void InitExtraObj() 
        {
            base.InitExtraObj();
            Creature creature = owner_net.GetComponent<Creature>();
            DamageInfo damage = transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
            damage.damage = (int)(creature.propertiesInspector.attack * damage_factor);
            this.destroy_timer = 3f;
            CharacterAttackSub.GetInstance().addObserver(this);
        }

        protected override void DestroyObj() 
        {
            base.DestroyObj();
            this.ClearSelfFromSub();
        }

        #region Observer
        public void onNotify(ObEvent obEvent)
        {
            // Non-master clients return here, so the coin drop and the hit particle happen only on
            // the master.
            if(!PhotonNetwork.isMasterClient)
            {
                return;
            }

            if (isOver)
            {
                return;
            }
            if (null == owner_net)
            {
                return;
            }

            if (duration_timer < 0f)
            {
                return;
            }

            switch (obEvent.type)
            {
                case ObEventType.CharacterAttack:
                    AttackInfo ai = (AttackInfo)obEvent.obj;
                    if (ai.attacker.name.Equals(owner_net.transform.name))
                    {
                        Monster monster = ai.injurer.GetComponent<Monster>();
                        if(null!=monster&&monster.IsAlive)
                        {
                            isOver = true;
                            hit_ps.Play();

                            if (PhotonNetwork.isMasterClient)
                            {
                                // Range(0, 2) yields 0 or 1, giving the extra coin a one-in-two
                                // chance. Because coin_num itself is raised, the field holds the
                                // final count afterwards.
                                if (UnityEngine.Random.Range(0, 2) == 0)
                                {
                                    coin_num += 1;
                                }
                                Vector3 pos = this.transform.position;
                                // The sign of getDir() puts the drop point 1.8 units toward this
                                // object's facing.
                                pos.x += getDir() * 1.8f;
                                for (int i = 0; i < coin_num; i++)
                                {
                                    ddSystem.itemDropSys.coin_dropSys.GetCoin(pos);
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        public void ClearSelfFromSub()
        {
            CharacterAttackSub.GetInstance().removeObserver(this);
        }
    }
}
