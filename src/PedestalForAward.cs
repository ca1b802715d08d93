/*
 * Places one randomly chosen reward item on a pedestal, and can also move the pedestal to a given
 * spot on every client. Start gives the object a per-stage name, derives a sync seed from that
 * name, and checks saved progress. Update, on the master client only, waits until the photon view
 * is active and, in PVP, until the PVP mode reports IsInit. It then calls Init once. Init picks a
 * category by cumulative weights using the seeded generator, fetches an item from the matching
 * manager and parents it under the pedestal.
 */
using OPS.Obfuscator.Attribute;
using System;
using System.Collections;
using UnityEngine;

namespace Solvenex
{
    public class PedestalForAward : SceneItem
    {
        /// <summary>
        /// The weights form cumulative bands in this order: equipment, common passive, elf passive,
        /// treasure passive, supply, potion. weapon_weight is not part of that sum.
        /// </summary>
        public int equip_weight;            // 权重值
        /// <summary>
        /// A percentage out of 100, used only inside the equipment band. A roll of 0 to 99 below
        /// this value picks a weapon, otherwise armor, so 50 gives an even split.
        /// </summary>
        public int weapon_weight = 50;        // 在装备里掉落属性，武器的权重值
        public int passive_common_weight;   // 权重值
        public int passive_treasure_weight; // 权重值
        public int passive_elf_weight;
        public int supply_weight;           // 权重值
        public int potion_weight;

        /// <summary>
        /// Once true, Update never calls Init again. It is also set without calling Init when a
        /// loaded profile says so, which leaves the pedestal without an item.
        /// </summary>
        private bool isInit;


        protected override void Start()
        {
            base.Start();

            if (null == transform.parent)
            {
                transform.parent = ddSystem.stageCtrl.cur_stage.other_layer;
            }

            if (isNeedResetName)
            {
                // The rename must come before the seed and profile lookups below, because both are
                // keyed by the final name. Sibling index, level and stage index help keep the
                // names of copies distinct.
                transform.name = transform.name + "_" + transform.GetSiblingIndex() + "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;

                random_seed = ddSystem.GetSyncSeed(transform.name);
            }

            // 从profile读档时，根据存档状态决定是否跳过初始化
            if (GameSettingMgr.singleton.isLoadProfile && !ddSystem.profileMgr.profileHolder.GetCurStageChestState(transform.name))
            {
                isInit = true;
            }
        }

        // 小技巧，从外部强制读档的时候 就要先让 台子任务变成是没打开的，不然就等update刷
        public void ReadIsHadOpenStateOnProfile()
        {
            // Setting isInit here only has an effect if it happens before the master's Update has
            // already called Init.
            if (GameSettingMgr.singleton.isLoadProfile && !ddSystem.profileMgr.profileHolder.GetCurStageChestState(transform.name))
            {
                isInit = true;
            }
        }

        protected override void Update()
        {
            base.Update();

            // isInit is set before Init is called, so an Init that finds no item is not retried
            // every frame.
            if (!isInit)
            {
                if (PhotonNetwork.isMasterClient && photonView.isActived)
                {
                    // pvp模式下，等pvp初始化完成后再生成
                    if(ddSystem.pvpMgr.getIsPVPMode)
                    {
                        if(ddSystem.pvpMgr.pvpMode != null && ddSystem.pvpMgr.pvpMode.IsInit)
                        {
                            isInit = true;
                            Init();
                        }
                    }
                    else
                    {
                        isInit = true;
                        Init();
                    }
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            Item item = null;

            // 生成随机物品前先备份随机状态
            UnityEngine.Random.State random_st = UnityEngine.Random.state;
            // Seeding with random_seed makes the same pedestal name produce the same pick. The
            // previous state was saved just above and is put back after the pick, so other users
            // of UnityEngine.Random continue their own sequence.
            UnityEngine.Random.InitState(random_seed);

            // Example: weights 10, 20, 0, 5, 5, 10 give a range of 0 to 49. A roll of 32 fails
            // equipment (<10) and common (<30), fails elf (<30, since its weight is 0) and lands
            // in treasure (<35). With all weights zero the roll is 0, no band matches, and the
            // null-item error path runs.
            int random_num = UnityEngine.Random.Range(0, equip_weight + passive_common_weight + passive_elf_weight + passive_treasure_weight + supply_weight + potion_weight);
            bool is_pvp = ddSystem.pvpMgr.getIsPVPMode;

            if (random_num < equip_weight)
            {
                if (!is_pvp)
                {
                    int weapon_armor_random = UnityEngine.Random.Range(0, 100);
                    if (weapon_armor_random < weapon_weight)
                    {
                        item = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.WEAPON, ConditionLevel.StageLevel);
                    }
                    else
                    {
                        item = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.ARMOR, ConditionLevel.StageLevel);
                    }
                }
                else
                {
                    int weapon_armor_random = UnityEngine.Random.Range(0, 100);
                    if (weapon_armor_random < weapon_weight)
                    {
                        item = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.WEAPON, ConditionLevel.StageLevel);
                    }
                    else
                    {
                        item = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.ARMOR, ConditionLevel.StageLevel);
                    }
                }
            }
            else if (random_num < equip_weight + passive_common_weight)
            {
                if (!is_pvp)
                {
                    item = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Common, ConditionLevel.StageIndex);
                }
                else
                {
                    item = ddSystem.pvpMgr.pvpMode.GetPassPropsByConditonRandom(Props.PassiveType.Common);
                }
            }
            else if (random_num < equip_weight + passive_common_weight + passive_elf_weight)
            {
                if (!is_pvp)
                {
                    item = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Elf, ConditionLevel.StageIndex);
                }
                else
                {
                    item = ddSystem.pvpMgr.pvpMode.GetPassPropsByConditonRandom(Props.PassiveType.Elf);
                }
            }
            else if (random_num < equip_weight + passive_common_weight + passive_elf_weight + passive_treasure_weight)
            {
                if (!is_pvp)
                {
                    item = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Treasure, ConditionLevel.StageIndex);
                }
                else
                {
                    item = ddSystem.pvpMgr.pvpMode.GetPassPropsByConditonRandom(Props.PassiveType.Treasure);
                }
            }
            else if (random_num < equip_weight + passive_common_weight + passive_elf_weight + passive_treasure_weight + supply_weight)
            {
                // The supply band always yields the item named "Chicken", in PVP as well.
                item = ddSystem.supplyMgr.GetSupplyCloneByName("Chicken");
            }
            else if (random_num < equip_weight + passive_common_weight + passive_elf_weight + passive_treasure_weight + supply_weight + potion_weight)
            {
                if (!is_pvp)
                {
                    item = ddSystem.potionMgr.GetAllPotionByRandom();
                }
                else
                {
                    item = ddSystem.pvpMgr.pvpMode.GetPotionByRandom();
                }
            }

            // The state is restored before the null check, so it is put back even when no item was
            // found.
            UnityEngine.Random.state = random_st;       // 恢复随机状态

            if (item == null)
            {
                Debug.LogError("without item to sale :" + random_num);
                return;
            }

            // The item takes the pedestal's seed and this view's id as its ParentId.
            item.Sync_Seed = random_seed;
            item.gameObject.SetActive(true);
            // The item sits at the origin of the "noumenon" child.
            item.transform.parent = transform.Find("noumenon");
            item.transform.localPosition = Vector3.zero;
            item.IsForSale = false;
            item.ParentId = photonView.viewID;
        }

        [PunRPC]
        protected void OnEventFallToGround(Vector3 pos)
        {
            GetComponent<Animator>().Play("fall");
            StartCoroutine(DelayShow(pos));
        }

        /// <summary>
        /// Only the master sends this RPC. OnEventFallToGround then runs on every client, including
        /// the master.
        /// </summary>
        public void RpcFallToGround(Vector3 pos)
        {
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("OnEventFallToGround", PhotonTargets.All, new object[] { pos });
            }
        }

        IEnumerator DelayShow(Vector3 pos)
        {
            // The move happens two frame ends after Play("fall") is called.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            transform.position = pos;
        }
    }
}
