/*
 * SupplyInfo is the catalogue record for a supply; it adds hotfix_type and supplyType to ItemInfo.
 * Supply is the consumable item. Its UseItem works out a heal from value, adjusted by the owner's
 * diet and daily tasks, then shows the heal, records it in statistics and adds it to CurrentHp. It
 * then spawns a food-remain fragment whose motion comes from a seeded random sequence, and
 * destroys itself.
 */
using UnityEngine;

namespace Solvenex
{
    [System.Serializable]
    public class SupplyInfo : ItemInfo
    {
        public int hotfix_type;
        public Supply.SupplyType supplyType;

        public override ItemInfo Clone()
        {
            return new SupplyInfo()
            {
                itemName = this.itemName,
                dropConditions = this.dropConditions,
                icon_name = this.icon_name,
                itemNameForShow = this.itemNameForShow,
                intro = this.intro,
                typeIndex = this.typeIndex,
                hotfix_type = this.hotfix_type,
                supplyType = this.supplyType,
                visible = this.visible,
            };
        }
    }

    /// <summary>
    /// 补给
    /// </summary>
    public class Supply : Item
    {
        public int value;
        public GameObject remain_prefab;        // 食物残渣

        public SupplyType supplyType;
        [HideInInspector]
        public int hotfix_type;

        public enum SupplyType
        {
            Apple = 0,
            Chicken,
            Banana,         //滑倒
            Dumpling,       //元宵活动

            Hotfix,     // 热更新
        }

        protected override void Start()
        {
            base.Start();

            PickUpOrder = ItemPickUpOrder.Supply;
        }

        public override void UseItem(int seed)
        {
			if (null == owner) {
                return;
            }

            base.UseItem(seed);

            GameObject effect = ddSystem.effectsMgr.getEffectByName("getSupplyEffect");
            if (null != effect)
            {
                effect.transform.parent = owner.transform;
                effect.transform.localPosition = new Vector3(0, 0, -0.1f);
            }

            int _hp_num = value;
            // For carnivores or under the Predator task, Chicken and Dumpling are doubled and
            // other types halved, unless the Vegetarian task is active, which leaves their value
            // unchanged. Other owners under Vegetarian get the reverse. Halving uses integer
            // division, so 15 becomes 7.
            if (owner.isCarnivores || DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Predator))
            {
                if (!DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Vegetarian))
                {
                    if (supplyType == SupplyType.Chicken || supplyType == SupplyType.Dumpling)
                    {
                        _hp_num *= 2;
                    }
                    else
                    {
                        _hp_num /= 2;
                    }
                }
            }
            else if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Vegetarian))
            {
                if (supplyType == SupplyType.Chicken || supplyType == SupplyType.Dumpling)
                {
                    _hp_num /= 2;
                }
                else
                {
                    _hp_num *= 2;
                }
            }


            // Apple, Banana, Chicken and Dumpling all get the owner's supply_heal_add_value after
            // the diet scaling; Hotfix does not. For example, a carnivore eating a value-20
            // chicken with a bonus of 5 heals 45.
            if (supplyType == SupplyType.Apple || supplyType == SupplyType.Banana)
            {
                _hp_num += owner.supply_heal_add_value;
            }
            else if (supplyType == SupplyType.Chicken || supplyType == SupplyType.Dumpling)
            {
                _hp_num += owner.supply_heal_add_value;
            }

            owner.DamageValueShow(_hp_num, false);

            // Statistics count only the missing HP actually restored: with max 100, current 80 and
            // a heal of 45, 20 is recorded.
            int hp_num = owner.propertiesInspector.maxHp - owner.propertiesInspector.CurrentHp;
            StatisticsData.Instance.GetStatisticsPersonalData(owner.UserUniqueID).recover_num += _hp_num <= hp_num ? _hp_num : hp_num;

            owner.propertiesInspector.CurrentHp += _hp_num;
            // The global random state is saved, then seeded with the caller's seed for the
            // remain's launch values, and restored afterwards. Clients using the same seed get the
            // same remain motion, and other random draws are not disturbed.
            Random.State state = UnityEngine.Random.state;
            Random.InitState(seed);
            Vector3 remain_pos = owner.transform.localPosition;
            // The remain starts 0.1 behind the owner's facing direction. Its spin of 4 to 6 has
            // its sign flipped against that facing.
            remain_pos.x -= owner.getDir() * 0.1f;
            Vector3 remain_speed = new Vector3(0, 0.5f, 0);
            float ex = UnityEngine.Random.Range(-0.5f, 0.5f);
            float ey = -UnityEngine.Random.Range(4f, 6f) * owner.getDir();
            Vector3 remain_angle_speed = new Vector3(ey, 0.8f, ex);

            GameObject food_remain = ddSystem.fragmentMgr.GetFragment(remain_prefab.name).gameObject;
            if (food_remain != null)
            {
                if (supplyType == SupplyType.Banana)
                {
                    // Banana remains get the seed added to their name, so each instance can be
                    // told apart by name.
                    food_remain.name += "_" + seed;
                }
                food_remain.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
                food_remain.transform.localPosition = remain_pos;
                food_remain.GetComponent<PhysicalSimulate>().Init(remain_speed, remain_angle_speed);
            }

            UnityEngine.Random.state = state;

            DestorySelf();
        }
    }
}
