/*
 * Places a random item of a chosen category on a pedestal once, when it first updates. Weapon and
 * Armor ask the equipment manager for a random piece at the stage's level and show it at
 * pickup_transform's origin; the other categories place nothing.
 */
using UnityEngine;

namespace Solvenex
{
    public class PedestalItemBorn : MonoBehaviour
    {
        public Transform pickup_transform;

        public PedestalItemType itemType;
        
        //武器和盔甲生成  
        //回复道具  
        //物品道具  

        private Item item;

        private bool isStart = false;

        DDSystem ddSystem;

        public enum PedestalItemType
        {
            Weapon,
            Armor,
            Potion,
            ActiveProps,
            PassiveProps,
        }


        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
        }

        void Update()
        {
            // Runs init on the first frame, after Start has found DDSystem.
            if (!isStart)
            {
                isStart = true;
                init();
            }
        }

        void init() {
            if (itemType == PedestalItemType.Weapon)
            {
                // The equipment is activated and parented with a zero local position, so it sits
                // on the pickup point.
                item = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.WEAPON, ConditionLevel.StageLevel);
                ((Equipment)item).gameObject.SetActive(true);
                ((Equipment)item).transform.parent = pickup_transform;
                ((Equipment)item).transform.localPosition = Vector3.zero;
            }
            else if (itemType == PedestalItemType.Armor)
            {
                item = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.ARMOR, ConditionLevel.StageLevel);
                ((Equipment)item).gameObject.SetActive(true);
                ((Equipment)item).transform.parent = pickup_transform;
                ((Equipment)item).transform.localPosition = Vector3.zero;
            }
            else 
            { 
            
            }
        }

    }
}
