/*
 * Collects the ActionInfo skills placed under this object in the scene and hands them out by
 * weapon category. Start walks the direct children and matches each by exact name against seven
 * group names. It appends the ActionInfo of every grandchild under a matched group to that
 * category's list. GetSkillListByType then maps an Equipment.EquipCategory to the matching list,
 * so it returns lists only after Start has run.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    [DoNotRenameAttribute]
    public class ActionMgr : MonoBehaviour
    {

        /// <summary>
        /// One list per weapon group; they are created in Start and returned by reference, so every
        /// caller shares the same list and can change it.
        /// </summary>
        List<ActionInfo> two_handed_skills;
        List<ActionInfo> single_handed_skills;
        List<ActionInfo> staff_skills;
        List<ActionInfo> gun_skills;
        List<ActionInfo> spear_skills;
        List<ActionInfo> dual_sword_skills;
        List<ActionInfo> bow_skills;

        void Start()
        {
            two_handed_skills = new List<ActionInfo>();
            single_handed_skills = new List<ActionInfo>();
            staff_skills = new List<ActionInfo>();
            gun_skills = new List<ActionInfo>();
            spear_skills = new List<ActionInfo>();
            dual_sword_skills = new List<ActionInfo>();
            bow_skills = new List<ActionInfo>();

            // Children whose names match no group are skipped, and if two children share a group
            // name both append to the same list. Within a list, skills keep the hierarchy's child
            // order.
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform parent = transform.GetChild(i);
                if (parent.name.Equals("TWO_HANDED_MELEE_Skills"))
                {
                    for (int j = 0; j < parent.childCount; j++)
                    {
                        ActionInfo s = parent.GetChild(j).GetComponent<ActionInfo>();
                        two_handed_skills.Add(s);
                    }
                }
                else if (parent.name.Equals("SINGLE_HANDED_MELEE_Skills"))
                {
                    for (int j = 0; j < parent.childCount; j++)
                    {
                        ActionInfo s = parent.GetChild(j).GetComponent<ActionInfo>();
                        single_handed_skills.Add(s);
                    }
                }
                else if (parent.name.Equals("STAFF_Skills"))
                {
                    for (int j = 0; j < parent.childCount; j++)
                    {
                        ActionInfo s = parent.GetChild(j).GetComponent<ActionInfo>();
                        staff_skills.Add(s);
                    }
                }
                else if (parent.name.Equals("GUN_Skills"))
                {
                    for (int j = 0; j < parent.childCount; j++)
                    {
                        ActionInfo s = parent.GetChild(j).GetComponent<ActionInfo>();
                        gun_skills.Add(s);
                    }
                }
                else if (parent.name.Equals("SPEAR_Skills"))
                {
                    for (int j = 0; j < parent.childCount; j++)
                    {
                        ActionInfo s = parent.GetChild(j).GetComponent<ActionInfo>();
                        spear_skills.Add(s);
                    }
                }
                else if (parent.name.Equals("Dual_Sword_Skills"))
                {
                    for (int j = 0; j < parent.childCount; j++)
                    {
                        ActionInfo s = parent.GetChild(j).GetComponent<ActionInfo>();
                        dual_sword_skills.Add(s);
                    }
                }
                else if (parent.name.Equals("Bow_Skills"))
                {
                    for (int j = 0; j < parent.childCount; j++)
                    {
                        ActionInfo s = parent.GetChild(j).GetComponent<ActionInfo>();
                        bow_skills.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for any category that has no skill group here, and each field is still null
        /// if this is called before Start.
        /// </summary>
        public List<ActionInfo> GetSkillListByType(Equipment.EquipCategory equipCategory)
        {
            switch (equipCategory)
            {
                case Equipment.EquipCategory.TWO_HANDED_MELEE:
                    return two_handed_skills;
                case Equipment.EquipCategory.SINGLE_HANDED_MELEE:
                    return single_handed_skills;
                case Equipment.EquipCategory.STAFF:
                    return staff_skills;
                case Equipment.EquipCategory.GUN:
                    return gun_skills;
                case Equipment.EquipCategory.SPEAR:
                    return spear_skills;
                case Equipment.EquipCategory.Dual_Sword:
                    return dual_sword_skills;
                case Equipment.EquipCategory.Bow:
                    return bow_skills;
            }
            return null;
        }
    }
}
