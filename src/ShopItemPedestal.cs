/*
 * Stocks one shop pedestal with goods for sale and shows the price. On the master client, the
 * first Update where the view is active calls Init for a weighted random pick, or BornEquip for a
 * fixed weapon or armor when isInsuranceForEquip is 1 or 2. In PvP this also waits until the PvP
 * mode is initialised. Both methods save the global Random state, seed Random from the pedestal's
 * name, and mark what they create as for sale with this view as its parent. A polling coroutine
 * writes the price of whatever Item ends up under the pedestal, and OnDestroy hands that item back
 * to the stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex {
    public class ShopItemPedestal : Photon.MonoBehaviour {
        private DDSystem ddSystem;

        /// <summary>
        /// Set once a spawn has started, so Update never starts a second one.
        /// </summary>
        [System.NonSerialized]
        public bool isStart=false;


        //概率
        public int Potion_prob = 40;
        public int equip_prob = 30;
        public int props_prob = 30;
        public int supply_prob = 50;
        public int act_props_prob = 40;
        /// <summary>
        /// Total supply items placed when the supply branch is drawn: the picked item plus
        /// supply_num - 1 network copies.
        /// </summary>
        public int supply_num=5;

        /// <summary>
        /// Weights within the passive-props branch. With the defaults, 35+20+25 = 80, so Common
        /// covers 0-34, Elf 35-54 and Treasure 55-79.
        /// </summary>
        public int common_item_prop = 35;
        public int elf_item_prop = 20;
        public int treasure_item_prop = 25;

        public TextMesh priceText;


        /// <summary>
        /// 0 means a normal random draw, 1 a weapon and any other value armor; ShopItemMgr sets it
        /// on the master.
        /// </summary>
        [System.NonSerialized]
        public int isInsuranceForEquip;

        void Awake() {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            // The name gains the parent name, sibling index, level and stage index. It is the key
            // for GetSyncSeed and the profile's chest state, so pedestals sharing a prefab name
            // get different keys; transform.parent must exist here.
            name = name +"_" +transform.parent.name+ "_" + transform.GetSiblingIndex() + "_" + ddSystem.stageCtrl.level + "_" + ddSystem.stageCtrl.stageIndex;
        }

        void Start() {
            if (ddSystem == null) {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            StartCoroutine(CheckIsHadSetPrice());
        }
        /// <summary>
        /// Polls every 0.1 seconds until an Item is a child, writes its price once and stops. This
        /// also fills the text on clients where Init and BornEquip never run; later price changes
        /// are not picked up.
        /// </summary>
        IEnumerator CheckIsHadSetPrice() {
            while (true) {
                yield return new WaitForSeconds(0.1f);
                Item item = GetComponentInChildren<Item>();
                if (item!=null) {
                    priceText.text = "$" + item.price;
                    break;
                }
            }
        }

        void Update() {
            if (isStart) {
                return;
            }

            // Only the master spawns goods, and only once its photonView is active.
            if (!PhotonNetwork.isMasterClient || !photonView.isActived) {
                return;
            }

            // In PvP the spawn waits until the PvP mode reports IsInit, because the PvP branches
            // of Init draw from pvpMode.
            if (ddSystem.pvpMgr.getIsPVPMode) {
                if (ddSystem.pvpMgr.pvpMode!=null&&ddSystem.pvpMgr.pvpMode.IsInit) {
                    isStart = true;
                    if (isInsuranceForEquip == 0) {
                        Init();
                    } else if (isInsuranceForEquip == 1) {
                        BornEquip(Equipment.EquipType.WEAPON);
                    } else {
                        BornEquip(Equipment.EquipType.ARMOR);
                    }
                }
            } else {
                isStart = true;
                if (isInsuranceForEquip==0) {
                    Init();
                } else if (isInsuranceForEquip == 1) {
                    BornEquip(Equipment.EquipType.WEAPON);
                }else  {
                    BornEquip(Equipment.EquipType.ARMOR);
                }
            }
        }


        private void Init() {
            UnityEngine.Random.State state = UnityEngine.Random.state;
            // The seed comes from the name built in Awake, so every draw below depends on that
            // name.
            int rand_seed = ddSystem.GetSyncSeed(transform.name);
            UnityEngine.Random.InitState(rand_seed);

            // When a profile is loading and its chest state for this name is false, nothing is
            // spawned and the saved Random state is put back.
            if (GameSettingMgr.singleton.isLoadProfile && !ddSystem.profileMgr.profileHolder.GetCurStageChestState(transform.name)) {
                UnityEngine.Random.state = state;
                return;
            }

            // Picks a category by weight. With the defaults the total is 40+30+30+50+40 = 190, so
            // 0-39 is a potion, 40-69 equipment, 70-99 a passive prop, 100-149 supplies and
            // 150-189 active props. Each weight is the width of its band, so a weight of 0 leaves
            // that category out.
            int ran = UnityEngine.Random.Range(0, Potion_prob + equip_prob + props_prob + supply_prob + act_props_prob);
            Item item = null;

            // Only a single item gets its local position set below; the multi-item branches clear
            // this flag.
            bool isOneItem = true;
            bool isPvp = ddSystem.pvpMgr.getIsPVPMode;
            if (ran < Potion_prob) {
                if (!isPvp) {
                    item = ddSystem.potionMgr.GetAllPotionByRandom();
                } else {
                    item = ddSystem.pvpMgr.pvpMode.GetPotionByRandom();
                }
            } else if (ran < Potion_prob + equip_prob) {
                if (!isPvp) {
                    item = ddSystem.equipMgr.GetEquipmentByConditionRandom(ConditionLevel.StageLevel);
                }else {
                    // In PvP, equipment is a weapon or armor with even odds.
                    int equip_ran = UnityEngine.Random.Range(0, 100);
                    if (equip_ran < 50) {
                        item = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.WEAPON, ConditionLevel.StageLevel);
                    } else {
                        item = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.ARMOR, ConditionLevel.StageLevel);
                    }
                }
            } else if (ran < Potion_prob + equip_prob + props_prob) {
                if (!isPvp) {
                    int ran_prop = UnityEngine.Random.Range(0, common_item_prop + elf_item_prop + treasure_item_prop);
                    if (ran_prop < common_item_prop) {
                        item = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Common, ConditionLevel.StageIndex);
                    } else if (ran_prop < common_item_prop + elf_item_prop) {
                        item = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Elf, ConditionLevel.StageIndex);
                    } else {
                        item = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Treasure, ConditionLevel.StageIndex);
                    }
                }else {
                    int ran_prop = UnityEngine.Random.Range(0, common_item_prop + elf_item_prop + treasure_item_prop);
                    if (ran_prop < common_item_prop) {
                        item = ddSystem.pvpMgr.pvpMode.GetPassPropsByConditonRandom(Props.PassiveType.Common);
                    } else if (ran_prop < common_item_prop + elf_item_prop) {
                        item = ddSystem.pvpMgr.pvpMode.GetPassPropsByConditonRandom(Props.PassiveType.Elf);
                    } else {
                        item = ddSystem.pvpMgr.pvpMode.GetPassPropsByConditonRandom(Props.PassiveType.Treasure);
                    }
                }
            } else if (ran < Potion_prob + equip_prob + props_prob + supply_prob) {
                // Supplies come as supply_num items. With 5, the loop network-instantiates four
                // more by the picked item's name, and the picked one makes five.
                item = ddSystem.supplyMgr.getSupplyColneByRandom();
                isOneItem = false;
                for (int i=0;i< supply_num - 1;i++) {
                    Item sale_item = PhotonNetwork.Instantiate(item.name, new Vector3(50, 50, 0), Quaternion.identity, 0).GetComponent<Item>();
                    // Strips the (Clone) suffix that Unity adds to instantiated names.
                    sale_item.transform.name = sale_item.transform.name.Replace("(Clone)", string.Empty);
                    sale_item.gameObject.SetActive(true);
                    sale_item.transform.parent = transform;
                    // Extra items go to a fixed local offset, not the single-item spot used below.
                    sale_item.transform.localPosition = new Vector3(100, 100, 100);
                    sale_item.IsForSale = true;
                    sale_item.ParentId = photonView.viewID;
                }
            }else {
                isOneItem = false;
                List<Props> list_props = new List<Props>();
                if (isPvp) {
                    list_props = ddSystem.pvpMgr.pvpMode.GetActivePropsByRandom();
                } else {
                    list_props= ddSystem.propsMgr.GetActivePropsByRandom();
                }
                // Every active prop but the last is placed here. The last becomes item and goes
                // through the shared setup below; an empty list leaves item null.
                for (int i = 0; i < list_props.Count- 1; i++) {
                    Props sale_item = list_props[i];
                    sale_item.transform.name = sale_item.transform.name.Replace("(Clone)", string.Empty);
                    sale_item.gameObject.SetActive(true);
                    sale_item.transform.parent = transform;
                    sale_item.transform.localPosition = new Vector3(100, 100, 100);
                    sale_item.IsForSale = true;
                    sale_item.ParentId = photonView.viewID;
                }
                if (list_props.Count==0) {
                    item = null;
                } else {
                    item = list_props[list_props.Count-1];
                }
            }

            // A null item is logged together with the drawn value, and nothing more is placed.
            if (item==null) {
                Debug.LogError("without item to sale :" + ran);
                return;
            }

            item.Sync_Seed = rand_seed;
            item.gameObject.SetActive(true);
            item.transform.parent = transform;
            if (isOneItem) {
                item.transform.localPosition = new Vector3(0, 0.05f, 0);
            }
            item.IsForSale = true;
            item.ParentId = photonView.viewID;

            // With the PriceFluctuation daily task active, Range(0, 2) gives 0 or 1: 1 doubles the
            // price and 0 halves it rounded down, so 15 becomes 30 or 7. This draw still comes
            // from the seeded sequence.
            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.PriceFluctuation)) {
                int type = UnityEngine.Random.Range(0, 2);
                if (type > 0) {
                    item.price = item.price * 2;
                } else {
                    item.price = (int)Mathf.Floor(item.price*0.5f);
                }
            }

            // Only the main item's price is shown; for supplies and active props that is the one
            // item that went through this setup.
            priceText.text = "$" + item.price;

            UnityEngine.Random.state = state;
        }

        /// <summary>
        /// Spawns an equipment item of the given type as the pedestal's only good, with the same
        /// seeding, profile check, for-sale setup and price fluctuation as Init. It looks up
        /// DDSystem again, so it does not rely on Awake having stored it.
        /// </summary>
        public void BornEquip(Equipment.EquipType type) {
            Item itemInstance = null;
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            UnityEngine.Random.State state = UnityEngine.Random.state;
            int rand_seed = ddSystem.GetSyncSeed(transform.name);
            UnityEngine.Random.InitState(ddSystem.GetSyncSeed(transform.name));

            if (GameSettingMgr.singleton.isLoadProfile && !ddSystem.profileMgr.profileHolder.GetCurStageChestState(transform.name)) {
                UnityEngine.Random.state = state;
                return;
            }

            itemInstance = ddSystem.equipMgr.GetEquipmentByConditionRandom(type, ConditionLevel.StageLevel);

            itemInstance.Sync_Seed = rand_seed;
            itemInstance.gameObject.SetActive(true);
            itemInstance.transform.parent = transform;
            itemInstance.transform.localPosition = new Vector3(0, 0.05f, 0);
            itemInstance.IsForSale = true;
            itemInstance.ParentId = photonView.viewID;

            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.PriceFluctuation)) {
                int type_ran = UnityEngine.Random.Range(0, 2);
                if (type_ran > 0) {
                    itemInstance.price = itemInstance.price * 2;
                } else {
                    itemInstance.price = (int)Mathf.Floor(itemInstance.price * 0.5f);
                }
            }
            priceText.text = "$" + itemInstance.price;
            UnityEngine.Random.state = state;
        }


        /// <summary>
        /// Before the pedestal goes, its first child Item is moved to the stage's item layer so it
        /// is not destroyed along with it. It is then removed over the network, but only if this
        /// client owns its view.
        /// </summary>
        private void OnDestroy() {
            Item item = GetComponentInChildren<Item>();
            if (item != null) {
                item.transform.parent = ddSystem.stageCtrl.cur_stage.item_layer;
                if (item.photonView.isActived && item.photonView.isMine) {
                    PhotonNetwork.Destroy(item.gameObject);
                }
            }
        }
    }
}
