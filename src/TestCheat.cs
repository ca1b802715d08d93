/*
 * Unlocks equipment, props and listed entities, calls TestLevelUp on each Genius under the active
 * attribute groups of every record, sets the game round and fills the manual entries once F12 has
 * been held for more than three seconds, with Inspector flags choosing which of these steps take
 * effect. A text-entry path reaches the same steps by code: ShowChestUI loads or reuses an input
 * field under the UI root, hides testThings and blocks game input, CheckCode matches the typed
 * text against three constants, and HideChestUI moves the field away and restores input. Every
 * step goes through the DDSystem found in Start, so Start must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Solvenex
{
    public class TestCheat : MonoBehaviour
    {
        // Game start
        public int gameRound = 1;

        // Items
        [Header("掉落解锁")]
        public bool isUnLockEquip = true;
        public bool isUnLockProps = true;
        public bool isUnLockEntity = true;
        /// <summary>
        /// Names handed one by one to UnLockEntity; a null or empty list skips that step.
        /// </summary>
        public List<string> lockEntityList;

        // Manual
        public bool isUnlockEquipManual = true;
        public bool isUnlockItemManual = true;
        public bool isUnlockMonsterManual = true;
        public bool isUnlockBossManual = true;
        [Space]
        [Header("图鉴解锁")]
        public bool isUnLockDontVisibleManual = false;

        private InputField inputField;
        /// <summary>
        /// Resources path of the input field prefab loaded by ShowChestUI.
        /// </summary>
        private string ui_str = "UI/Game/CheatInput";
        /// <summary>
        /// Seconds F12 has been held; paired with isCanPressF12, a latch that stops the unlock from
        /// firing again until F12 is released.
        /// </summary>
        private float PressF12Timer = 0;
        private bool isCanPressF12 = true;

        // Cheat codes
        private const string dontCheatMe = "DontCheatMe";
        private const string unLockItem = "UnLockItem";
        private const string fullLevel = "FullLevel";

        // quote
        private DDSystem ddSystem;

        // disable UI
        private GameObject testThings;

        void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            testThings = GameObject.Find("testThings");
        }

        void Update()
        {
            // Time only adds up while F12 is down and the latch is open; past 3 seconds the latch
            // closes, so keeping the key held does not repeat the unlock every frame.
            if (isCanPressF12 && Input.GetKey(KeyCode.F12))
            {
                PressF12Timer += Time.deltaTime;
                if (PressF12Timer > 3)
                {
                    isCanPressF12 = false;

                    // unlock
                    UnLockItem();
                    FullGeniusLevel();
                    GameRound(gameRound);
                    TestManual();
                }
            }

            // Releasing F12 at any point, even before 3 seconds, resets the hold so the next press
            // counts from zero.
            if (Input.GetKeyUp(KeyCode.F12))
            {
                PressF12Timer = 0;
                isCanPressF12 = true;
            }
        }

        private void ShowChestUI()
        {
            // Closing the F12 latch here keeps the hold shortcut from firing while the input field
            // is shown.
            isCanPressF12 = false;
            PressF12Timer = 0;

            // Game input stays ignored until HideChestUI turns it back on.
            ddSystem.inputCtrl.IgnoreInput(true);
            // testThings is looked up again when it was not found in Start.
            if (testThings == null)
            {
                testThings = GameObject.Find("testThings");
            }

            if(testThings != null)
            {
                testThings.SetActive(false);
            }

            // The field is created once and cached; later calls only move it back to the centre.
            if (inputField == null)
            {
                GameObject prefab = Resources.Load(ui_str) as GameObject;
                var obj = Instantiate(prefab);
                obj.transform.SetParent(UIMgr.Instance.transform);
                obj.transform.localScale = Vector3.one;

                inputField = obj.GetComponent<InputField>();
            }

            inputField.transform.localPosition = Vector3.zero;
        }

        private void HideChestUI()
        {
            PressF12Timer = 0;
            isCanPressF12 = true;
            ddSystem.inputCtrl.IgnoreInput(false);

            if (inputField != null)
            {
                // The field is moved far below the view rather than destroyed, so ShowChestUI can
                // reuse it.
                inputField.transform.localPosition = new Vector3(0, -10000, 0);
            }

            if(testThings != null)
            {
                testThings.SetActive(true);
            }
        }

        private void CheckCode()
        {
            // Matching is exact and case-sensitive; any other text does nothing, and DontCheatMe
            // runs the same four steps as the F12 hold.
            switch(inputField.text)
            {
                case dontCheatMe:
                    UnLockItem();
                    FullGeniusLevel();
                    GameRound(gameRound);
                    TestManual();
                    break;
                case unLockItem:
                    UnLockItem();
                    break;
                case fullLevel:
                    FullGeniusLevel();
                    break;
                default:
                    break;
            }
        }

        private void UnLockItem()
        {
            if(isUnLockEquip)
            {
                // Each manager is handed its own LockList.
                ddSystem.equipMgr.UnLockEquipAndSave(ddSystem.equipMgr.LockList);
            }

            if(isUnLockProps)
            {
                ddSystem.propsMgr.UnLockProps(ddSystem.propsMgr.LockList);
            }

            if(isUnLockEntity && lockEntityList != null && lockEntityList.Count > 0)
            {
                foreach(string entity_name in lockEntityList)
                {
                    ddSystem.gameDataMgr.UnLockEntity(entity_name);
                }
            }
        }

        private void FullGeniusLevel()
        {
            // Walks every record's talent tree: each active child of geniusMgr is an attribute
            // group whose children may carry a Genius; inactive groups and children without a
            // Genius are skipped.
            int record_length = ddSystem.gameDataMgr.recordMgr_list.Count;
            for (int index = 0; index < record_length; index++)
            {
                RecordMgr recordMgr = ddSystem.gameDataMgr.recordMgr_list[index];
                
                int attribute_length = recordMgr.geniusMgr.transform.childCount;
                for (int att_index = 0; att_index < attribute_length; att_index++)
                {
                    Transform attribute_trans = recordMgr.geniusMgr.transform.GetChild(att_index);
                    if (attribute_trans.gameObject.activeSelf)
                    {
                        int genius_length = attribute_trans.childCount;
                        for (int ge_index = 0; ge_index < genius_length; ge_index++)
                        {
                            Genius genius = attribute_trans.GetChild(ge_index).GetComponent<Genius>();

                            if(genius != null)
                            {
                                genius.TestLevelUp();
                            }
                        }
                    }
                }

                // Save fake record
                recordMgr.isFirstDeath = false;
                // Both first-time flags are cleared on every record along with the talent change.
                recordMgr.isFirstTime = false;
            }
        }

        private void GameRound(int gameRound)
        {
            // set player game round counter

            ddSystem.gameDataMgr.TestSetGameRound(gameRound);
        }

        /// <summary>
        /// All four manual lists use the same filter: an entry is added when its visible flag is
        /// set or isUnLockDontVisibleManual is true.
        /// </summary>
        private void TestManual()
        {
            // equipments
            if (isUnlockEquipManual)
            {
                foreach (var item in ddSystem.manualDataMgr.equip_manual_list)
                {
                    if (isUnLockDontVisibleManual || item.visible)
                    {
                        ddSystem.manualDataMgr.AddPickupEquip(item.itemName);
                    }
                }
            }

            // items
            if (isUnlockItemManual)
            {
                foreach (var item in ddSystem.manualDataMgr.item_manual_list)
                {
                    if (isUnLockDontVisibleManual || item.visible)
                    {
                        ddSystem.manualDataMgr.AddPickupItem(item.itemName);
                    }
                }
            }

            // monster
            if (isUnlockMonsterManual)
            {
                foreach (var item in ddSystem.manualDataMgr.monster_manual_list)
                {
                    if (isUnLockDontVisibleManual || item.visible)
                    {
                        // The integer Random.Range excludes its upper bound, so each monster is
                        // recorded as killed 1 to 29 times.
                        int num = Random.Range(1, 30);
                        for (int i = 0; i < num; i++)
                        {
                            ddSystem.manualDataMgr.AddKilledMonster(item.monster_name);
                        }
                    }
                }
            }

            // boss
            if (isUnlockBossManual)
            {
                foreach (var item in ddSystem.manualDataMgr.boss_manual_list)
                {
                    if (isUnLockDontVisibleManual || item.visible)
                    {
                        // Same 1 to 29 kill count as for normal monsters.
                        int num = Random.Range(1, 30);
                        for (int i = 0; i < num; i++)
                        {
                            ddSystem.manualDataMgr.AddKilledBoss(item.monster_name);
                        }
                    }
                }
            }
        }
    }
}
