/*
 * Owns the talent trees placed as its children and the progress they share. That progress is an
 * overall level that rises with each talent level-up, and a soul balance spent on level-ups. It
 * saves and loads this as nested dictionaries: the manager, then one entry per tree in child
 * order, then one per active talent. It can also turn saved progress back into soul. On death it
 * shrinks the soul balance by a percent with a minimum kept, and LegacyGenius tunes both values.
 * TakeEffect records the hero and applies each active talent in an active tree to it; round events
 * unlock the fourth tree at round 2 and are passed down to the trees.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class GeniusMgr : MonoBehaviour, Observer
    {
        /// <summary>
        /// Counts talent level-ups through UpgradeLevel and is restored by LoadGeniusData;
        /// LevelUpSoul adds it times soulOfLevelRatio to each price.
        /// </summary>
        private ObscuredInt level_secret;

        private ObscuredInt soul_num_secret = 0;

        public List<Genius> sync_genius_list;

        /// <summary>
        /// Hero set by TakeEffect; ReadSoulFromBagSystem does nothing until it is set.
        /// </summary>
        private Hero owner;

        #region 死亡后回收灵魂

        /// <summary>
        /// 回收后，最少剩下多少
        /// </summary>
        [NonSerialized]
        public int recover_mini_soul;

        /// <summary>
        /// 回收后，剩余灵魂比例
        /// </summary>
        [NonSerialized]
        public int recover_soul_percent = 100;

        #endregion

        [NonSerialized]
        public RecordMgr recordMgr;

        private DDSystem ddSystem;

        /// <summary>
        /// 每级灵魂提升值
        /// </summary>
        public int soulOfLevelRatio = 2;

        public int level
        {
            get
            {
                return level_secret;
            }
            set
            {
                level_secret = value;
            }
        }

        private int soul_num
        {
            get
            {
                return soul_num_secret;
            }
            set
            {
                soul_num_secret = value;
            }
        }

        public int SoulNum
        {
            get
            {
                return soul_num;
            }
            set
            {
                soul_num = value;
            }
        }

        private void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            recordMgr = transform.parent.GetComponent<RecordMgr>();
            // Paired with ClearSelfFromSub in OnDestroy, which removes this manager from the same
            // subject.
            GameRoundUpSub.GetInstance().addObserver(this);
        }

        public void ReadSoulFromBagSystem()
        {
            if (owner == null) return;

            if (!ddSystem.bagMgr.IsHadBag(owner.NetId)) return;
            // Overwrites the balance with the soul held in the owner's bag, found by its network
            // id; without a bag for that id the balance stays as it was.
            soul_num = ddSystem.bagMgr.GetBagSystem(owner.NetId).GetSoul();

            Debug.LogWarning("ReadSoulFromBagSystem " + soul_num);
        }


        #region 灵魂纪念碑

        public void LoadGeniusData(object genius_list_obj)
        {
            Dictionary<string, object> dict = genius_list_obj as Dictionary<string, object>;
            // The dictionary must hold level, soul and tree_list; a missing key throws before the
            // keys after it are read.
            level = Convert.ToInt32(dict["level"]);

            SoulNum = Convert.ToInt32(dict["soul"]);


            List<object> tree_list = dict["tree_list"] as List<object>;

            for (int i = 0; i < tree_list.Count; i++)
            {
                // A tree saved as unlocked opens again; the fourth is first unlocked by GameRoundUp
                // when round 2 starts.
                Dictionary<string, object> tree = tree_list[i] as Dictionary<string, object>;

                bool isUnLock = Convert.ToBoolean(tree["isUnLock"]);

                if (isUnLock)
                {
                    // Saved tree entries are matched to children by position, so the child order
                    // must match the order GetGeniusData saved them in.
                    transform.GetChild(i).GetComponent<GeniusTree>().SetTreeInfo(tree_list[i]);
                }
            }

            if (recordMgr == null)
            {
                recordMgr = transform.parent.GetComponent<RecordMgr>();
            }
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            //同步 ObscuredPrefs max
            if (recordMgr.IsOwner())
            {
                ddSystem.achievementMgr.SaveAchievementConstInPrefs(AchievementType.Rookie_Treasure_Hunter, level);
                ddSystem.achievementMgr.SaveAchievementConstInPrefs(AchievementType.Senior_Treasure_Hunter, level);
                ddSystem.achievementMgr.SaveAchievementConstInPrefs(AchievementType.Professional_Treasure_Hunter, level);
                ddSystem.achievementMgr.SaveAchievementConstInPrefs(AchievementType.Master_Treasure_Hunter, level);
            }
        }

        public object GetGeniusData()
        {
            Dictionary<string, object> genius_list_obj = new Dictionary<string, object>();

            // Clamps the live values as well as the saved copy: a level of 130 becomes 110 in the
            // manager itself.
            if (level > 110) level = 110;
            if (SoulNum > 10000) SoulNum = 10000;

            genius_list_obj.Add("level", level);
            genius_list_obj.Add("soul", SoulNum);

            List<object> tree_list = new List<object>();
            // One entry per child tree, locked ones included with isUnLock false, so
            // LoadGeniusData can match entries by index.
            for (int i = 0; i < transform.childCount; i++)
            {
                object tree_obj = transform.GetChild(i).GetComponent<GeniusTree>().GetTreeInfo();
                tree_list.Add(tree_obj);
            }
            genius_list_obj.Add("tree_list", tree_list);
            return genius_list_obj;
        }

        public int RecoverGeniusToSoul(object genius_list_obj)
        {
            // Converts a saved snapshot into soul: the saved balance, plus the talent costs of
            // each unlocked tree, plus the manager-level bonuses.
            Dictionary<string, object> dict = genius_list_obj as Dictionary<string, object>;
            int soul = Convert.ToInt32(dict["soul"]);

            List<object> tree_list = dict["tree_list"] as List<object>;

            for (int i = 0; i < tree_list.Count; i++)
            {
                Dictionary<string, object> tree = tree_list[i] as Dictionary<string, object>;

                bool isUnLock = Convert.ToBoolean(tree["isUnLock"]);

                if (isUnLock)
                {
                    int tree_soul = transform.GetChild(i).GetComponent<GeniusTree>().RecoverGeniusToSoul(tree_list[i]);
                    soul += tree_soul;
                }
            }

            int level = Convert.ToInt32(dict["level"]);

            //等级累加
            for (int i = 0; i < level; i++)
            {
                // Refunds the bonus LevelUpSoul charges, which is i * ratio at manager level i:
                // level 3 with ratio 2 gives 0 + 2 + 4 = 6.
                soul += i * soulOfLevelRatio;
            }
            return soul;
        }

        #endregion


        [OPS.Obfuscator.Attribute.DoNotRename]
        public void TakeEffect(Hero h)
        {
            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            if (recordMgr == null)
            {
                recordMgr = transform.parent.GetComponent<RecordMgr>();
            }
            // Kept for ReadSoulFromBagSystem.
            owner = h;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform tree = transform.GetChild(i);
                // Inactive trees and inactive talents are skipped, which is why base
                // TakeEffect(Hero) needs no Level check for these calls.
                if (!tree.gameObject.activeSelf) continue;
                for (int j = 0; j < tree.childCount; j++)
                {
                    Transform ge = tree.GetChild(j);
                    if (ge.gameObject.activeSelf)
                    {
                        Genius genius = ge.GetComponent<Genius>();
                        if (genius != null)
                        {
                            genius.TakeEffect(owner);
                        }
                    }
                }
            }
        }

        public int RecoverSoul()
        {
            // recover_soul_percent is the share of soul lost; values above 100 are treated as 100.
            float percent = (recover_soul_percent / 100.0f);
            if (percent > 1)
            {
                percent = 1;
            }

            int soul_num = SoulNum;
            int recover_soul = soul_num;

            // At or below the floor nothing is taken, and the current balance is returned.
            if (soul_num > recover_mini_soul)
            {
                int soul_to_recover = 0;
                // A single soul is taken whole, whatever the percent.
                if (soul_num > 1)
                {
                    soul_to_recover = Mathf.FloorToInt(SoulNum * percent);
                }
                else
                {
                    soul_to_recover = soul_num;
                }

                // Example: 50 soul at 70 percent loses 35 and keeps 15; a floor of 20 raises that
                // to 20. The kept amount becomes the new balance and is returned.
                recover_soul = soul_num - soul_to_recover;
                if (recover_soul < recover_mini_soul)
                {
                    recover_soul = recover_mini_soul;
                }
                SoulNum = recover_soul;
            }

            return recover_soul;
        }

        public void onNotify(ObEvent obEvent)
        {
            ObEventType t = obEvent.type;

            switch (t)
            {
                case ObEventType.GameRoundUp:
                    GameRoundUp();
                    break;
            }
        }

        public void GeniusLevelUp(int tree_index, int genius_index)
        {
            // Indices are child positions, first the tree under this manager, then the talent
            // under that tree; no cost check is made here.
            transform.GetChild(tree_index).GetChild(genius_index).GetComponent<Genius>().LevelUp();
        }

        public void UpgradeLevel()
        {
            // Uses recordMgr and ddSystem without looking them up, so Start, LoadGeniusData or
            // TakeEffect must have set them first.
            level++;
            //同步 ObscuredPrefs max
            if (recordMgr.IsOwner())
            {
                ddSystem.achievementMgr.SaveAchievementConstInPrefs(AchievementType.Rookie_Treasure_Hunter, level);
                ddSystem.achievementMgr.SaveAchievementConstInPrefs(AchievementType.Senior_Treasure_Hunter, level);
                ddSystem.achievementMgr.SaveAchievementConstInPrefs(AchievementType.Professional_Treasure_Hunter, level);
                ddSystem.achievementMgr.SaveAchievementConstInPrefs(AchievementType.Master_Treasure_Hunter, level);
            }
        }

        public void GameRoundUp()
        {
            if (recordMgr == null)
            {
                recordMgr = transform.parent.GetComponent<RecordMgr>();
            }
            // Round 2 activates the fourth child tree; the loop below forwards the round to
            // inactive trees as well.
            if (recordMgr.gameRound == 2)
            {
                transform.GetChild(3).gameObject.SetActive(true);
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).GetComponent<GeniusTree>().GameRoundUp(recordMgr.gameRound);
            }
        }

        private void OnDestroy()
        {
            ClearSelfFromSub();
        }

        public void ClearSelfFromSub()
        {
            GameRoundUpSub.GetInstance().removeObserver(this);
        }
    }
}
