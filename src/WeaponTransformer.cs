/*
 * Lets one piece of equipment switch between two weapon forms, A and B. TransformerTrigger flips
 * the form, copying that form's hand prefabs, fly prefab, category and skill onto the Equipment
 * and refreshing its ActionInfo from the action manager's skill list; ResetType does the same for
 * form A only. Update watches Equipment.isPickup and calls ResetType on the frame the item goes
 * from picked up to not picked up.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solvenex
{
    public class WeaponTransformer : MonoBehaviour
    {
        public Equipment.EquipCategory W_Type_A;
        public Equipment.EquipCategory W_Type_B;
        
        public GameObject main_hand_prefab_for_TypeA;
        public GameObject off_hand_prefab_for_TypeA;
        public GameObject fly_obj_for_TypeA;
        public string skill_name_for_TypeA;

        public GameObject main_hand_prefab_for_TypeB;
        public GameObject off_hand_prefab_for_TypeB;
        public GameObject fly_obj_for_TypeB;
        public string skill_name_for_TypeB;


        private Equipment m_equipment;
        /// <summary>
        /// Form last applied here; it starts as the Equipment's own category, which need not be A
        /// or B.
        /// </summary>
        private Equipment.EquipCategory cur_type;

        private DDSystem ddSystem;

        private bool isPickUp_LastFrame;    //上一帧是否是被捡起状态
        
        void Start()
        {
            m_equipment = GetComponent<Equipment>();
            cur_type = m_equipment.category;

            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        void Update()
        {
            // Fires once per drop, on the true-then-false change; nothing resets on the first
            // frame, as the flag starts false.
            if (isPickUp_LastFrame && !m_equipment.isPickup)
            {
                ResetType();
            }
            isPickUp_LastFrame = m_equipment.isPickup;
        }

        void ResetType()
        {
            //重设均为为1阶武器
            cur_type = W_Type_A;

            m_equipment.main_hand_prefab = main_hand_prefab_for_TypeA;
            m_equipment.off_hand_prefab = off_hand_prefab_for_TypeA;
            m_equipment.category = W_Type_A;
            m_equipment.fly_prefab = fly_obj_for_TypeA;
            // A null or empty skill name leaves skill and ActionInfo untouched, while the prefabs
            // and category above still change.
            if (skill_name_for_TypeA != null && skill_name_for_TypeA != string.Empty)
            {
                m_equipment.skill = skill_name_for_TypeA;

                // Searches a copy of the form's skill list and takes the first ActionInfo with a
                // matching name; with no match, skill is set but ActionInfo is not rebuilt.
                List<ActionInfo> list = new List<ActionInfo>(ddSystem.actionMgr.GetSkillListByType(W_Type_A));
                foreach (var item in list)
                {
                    if (item.name.Equals(skill_name_for_TypeA))
                    {
                        // DestroyImmediate removes the old ActionInfo at once, so the AddComponent
                        // below leaves one ActionInfo; TransformerTrigger instead clones with
                        // false into the existing component and calls UsedSkill.
                        if (this.gameObject.GetComponent<ActionInfo>() != null)
                        {
                            GameObject.DestroyImmediate(this.gameObject.GetComponent<ActionInfo>());
                        }
                        this.gameObject.AddComponent<ActionInfo>().Clone(item, true);
                        break;
                    }
                }
            }
        }

        public void TransformerTrigger()
        {
            // Only a current form equal to A goes to B; anything else, including a starting
            // category that is neither, goes to A.
            if (cur_type == W_Type_A)
            {
                cur_type = W_Type_B;

                m_equipment.main_hand_prefab = main_hand_prefab_for_TypeB;
                m_equipment.off_hand_prefab = off_hand_prefab_for_TypeB;
                m_equipment.category = W_Type_B;
                m_equipment.fly_prefab = fly_obj_for_TypeB;
                if (skill_name_for_TypeB != null && skill_name_for_TypeB != string.Empty)
                {
                    m_equipment.skill = skill_name_for_TypeB;

                    List<ActionInfo> list = new List<ActionInfo>(ddSystem.actionMgr.GetSkillListByType(W_Type_B));
                    foreach (var item in list)
                    {
                        if (item.name.Equals(skill_name_for_TypeB))
                        {
                            // Needs an ActionInfo already on the object, such as the one ResetType
                            // adds; it is overwritten in place.
                            this.gameObject.GetComponent<ActionInfo>().Clone(item, false);
                            this.gameObject.GetComponent<ActionInfo>().UsedSkill();
                            break;
                        }
                    }
                }
            }
            else
            {
                // Mirrors the B branch for form A, keeping the existing ActionInfo component
                // rather than replacing it as ResetType does.
                cur_type = W_Type_A;

                m_equipment.main_hand_prefab = main_hand_prefab_for_TypeA;
                m_equipment.off_hand_prefab = off_hand_prefab_for_TypeA;
                m_equipment.category = W_Type_A;
                m_equipment.fly_prefab = fly_obj_for_TypeA;
                if (skill_name_for_TypeA != null && skill_name_for_TypeA != string.Empty)
                {
                    m_equipment.skill = skill_name_for_TypeA;

                    List<ActionInfo> list = new List<ActionInfo>(ddSystem.actionMgr.GetSkillListByType(W_Type_A));
                    foreach (var item in list)
                    {
                        if (item.name.Equals(skill_name_for_TypeA))
                        {
                            this.gameObject.GetComponent<ActionInfo>().Clone(item, false);
                            this.gameObject.GetComponent<ActionInfo>().UsedSkill();
                            break;
                        }
                    }
                }
            }
        }
    }
}
