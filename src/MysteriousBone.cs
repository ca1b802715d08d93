/*
 * Surrounds the owner with bone charges that each absorb one hit. Start creates
 * m_maxWithStandTimes bone objects as children, and PickUp gathers their BoneArmlet components,
 * lays them out in an ellipse around the owner and fills the charges. A hit on the owner makes the
 * owning client broadcast RpcWithStandDamage, which spends a charge, breaks a bone and raises the
 * owner's hard-value factor. Each effective stage change restores one charge, and props.curValue
 * mirrors the count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class MysteriousBone : PropTreasure, Observer
    {
        public int m_maxWithStandTimes = 3;

        public GameObject bone_prefab;

        private int m_withStandTimes = 0;
        /// <summary>
        /// True while the ×20 factor is not applied; RpcWithStandDamage applies it on the first
        /// spent charge and Update removes it once charges reach zero.
        /// </summary>
        private bool m_isSetAttack = true;
        private List<BoneArmlet> bone_list;

        public MysteriousBone()
        {
        }

        protected override void Start()
        {
            base.Start();
            bone_list = new List<BoneArmlet>();
            for (int i = 0; i < m_maxWithStandTimes; i++)
            {
                GameObject bone = Instantiate(bone_prefab) as GameObject;
                bone.transform.parent = this.transform;
                // New bones are parked at local (50, 50) until PickUp places them.
                bone.transform.localPosition = new Vector3(50, 50, 0);
            }
        }

        void Update()
        {
            if (!props.isPickup)
            {
                return;
            }
            if (this.props.owner == null)
            {
                return;
            }
            // The item follows the owner each frame, so the bones stay centred on them.
            this.transform.localPosition = this.props.owner.transform.localPosition;
            // When the last charge is gone the factor is divided by 20 once, undoing the single
            // multiply; m_isSetAttack keeps it from happening again.
            if (m_withStandTimes < 1)
            {
                if (!m_isSetAttack)
                {
                    m_isSetAttack = true;
                    props.owner.beAttacked_hardValue_factor /= 20;
                    props.owner.ResetHardValueByArmor();
                    props.owner.SetIsCanBeAttacked(true);
                }
                return;
            }
        }

        protected override void PickUp()
        {
            base.PickUp();
            // bone_list is filled from the child BoneArmlet components only while it is still
            // empty.
            if (bone_list.Count == 0)
            {
                BoneArmlet[] array = transform.GetComponentsInChildren<BoneArmlet>();
                bone_list = new List<BoneArmlet>(array);
            }
            this.transform.localPosition = this.props.owner.transform.localPosition;
            this.props.NoumenonTransform.gameObject.SetActive(false);
            this.props.ShadowTransform.gameObject.SetActive(false);
            // This is integer division: 3 bones give 120 degrees, 7 give 51.
            float drawAngel = 360 / m_maxWithStandTimes;
            for (int i = 0; i < m_maxWithStandTimes; i++)
            {
                BoneArmlet bone_temp = bone_list[i];
                Vector3 pos = Vector3.zero;
                float drawAngel_x = drawAngel * i;
                DIR IN_dir = DIR.LEFT;

                // The angle's quadrant picks the bone's direction: with 3 bones, 0 is RIGHT, 120
                // is UP and 240 is LEFT.
                if (drawAngel_x < 90f)
                {
                    IN_dir = DIR.RIGHT;
                }
                else if (drawAngel_x < 180f)
                {
                    IN_dir = DIR.UP;
                }
                else if (drawAngel_x < 270f)
                {
                    IN_dir = DIR.LEFT;
                }
                else
                {
                    IN_dir = DIR.DOWN;
                }



                // The two remaps keep cos and sin equal to those of the raw angle; for 240, x =
                // cos(-120°) = -0.5 and y = sin(-60°) ≈ -0.87, so three bones sit at (r_x, 0),
                // (-0.5r_x, 0.87r_y) and (-0.5r_x, -0.87r_y).
                drawAngel_x = drawAngel_x > 180 ? drawAngel_x - 360 : drawAngel_x;
                float x = Mathf.Cos((drawAngel_x / 180) * Mathf.PI);

                drawAngel_x = drawAngel * i;
                drawAngel_x = drawAngel_x > 180 ? 180 - drawAngel_x : drawAngel_x;
                float y = Mathf.Sin((drawAngel_x / 180) * Mathf.PI);
                pos.x += (bone_temp.x_radius) * x;
                pos.y += (bone_temp.y_radius) * y;
                bone_temp.transform.localPosition = pos;
                bone_temp.Init(this.props.owner, IN_dir);
            }
            m_withStandTimes = m_maxWithStandTimes;
            this.props.curValue = m_withStandTimes;
            EffectiveStageChangeSub.GetInstance().addObserver(this);
            CharacterBeAttackedSub.GetInstance().addObserver(this);
        }

        private void ResetLevel()
        {

            // Breaks bones from the top down to the count held in curValue: with 3 bones and
            // curValue 1, indices 2 and 1 break.
            m_withStandTimes = this.props.curValue;

            for (int i = m_maxWithStandTimes; i > m_withStandTimes; i--)
            {
                bone_list[i - 1].Break();
            }
        }

        public void DiscardProps()
        {
            // Shows the item's own model and shadow again, which PickUp hid.
            this.props.NoumenonTransform.gameObject.SetActive(true);
            this.props.ShadowTransform.gameObject.SetActive(true);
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
                    if (this.props.owner == null)
                    {
                        return;
                    }
                    AddWithStandTimes();

                    break;
                case ObEventType.CharacterBeAttacked:
                    AttackInfo attackInfo = (AttackInfo)obEvent.obj;
                    if (attackInfo.injurer == null)
                    {
                        return;
                    }
                    if (!attackInfo.injurer.name.Equals(props.owner.transform.name))
                    {
                        return;
                    }

                    // Only the owning client sends the RPC, carrying its own charge count so every
                    // client starts from the same value.
                    if (!this.props.owner.IsOwner)
                    {
                        return;
                    }
                    photonView.RPC("RpcWithStandDamage", PhotonTargets.All, m_withStandTimes);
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
            CharacterBeAttackedSub.GetInstance().removeObserver(this);
        }

        [PunRPC]
        void RpcWithStandDamage(int standTimes)
        {
            // Each client overwrites its count with the sender's, then spends one; the bone at the
            // new count breaks, so 3 charges break index 2 first.
            m_withStandTimes = standTimes;
            if (m_withStandTimes >= 1)
            {
                m_withStandTimes--;
                this.props.curValue = m_withStandTimes;
                if (m_isSetAttack)
                {
                    m_isSetAttack = false;
                    props.owner.beAttacked_hardValue_factor *= 20;
                }
                props.owner.ResetHardValueByArmor();
                // Each spent charge calls SetIsCanBeAttacked(false); Update sets it back to true
                // only after the last charge.
                props.owner.SetIsCanBeAttacked(false);
                if (this.props.owner.IsOwner)
                {
                    PassivePropsTriggerSub.GetInstance().PassivePropsTrigger(props);
                }
                bone_list[m_withStandTimes].Break();
                if (m_withStandTimes == 0)
                {
                    m_isSetAttack = false;
                }
                
            }
            
        }

        void AddWithStandTimes()
        {
            // The cap is m_maxWithStandTimes, so charges stay in step with bone_list.
            if (m_withStandTimes < m_maxWithStandTimes)
            {
                m_withStandTimes++;
                this.props.curValue = m_withStandTimes;
            }
            // All bones up to the new count are shown again: going from 1 to 2 charges reshows
            // indices 0 and 1.
            for (int i = 0; i < m_withStandTimes; i++)
            {
                bone_list[i].ReShow();
            }
        }
    }
}
