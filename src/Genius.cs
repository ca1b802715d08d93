/*
 * Base component for one talent in a talent tree. It keeps the talent's level and level cap,
 * prices the next level in soul from a per-level cost list plus a bonus from the manager's overall
 * level, and saves or restores its level as a string-keyed dictionary. It finds its GeniusMgr two
 * levels up the hierarchy (talent under tree under manager). It repeats that lookup lazily because
 * several entry points can run before Start. LevelUp pays the cost, raises the manager's level and
 * then its own, and activates the object. An active talent counts as unlocked for IsCanShow and
 * for saving. Subclasses override TakeEffect, Intro and GameRoundUp to apply and describe their
 * effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Solvenex
{
    public class Genius : MonoBehaviour
    {
        public DictionaryOfGameLanguageAndString genius_name;
        public DictionaryOfGameLanguageAndString genius_intro;
        public int index;

        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt level;
        [SerializeField]
        private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt max_level;
        [SerializeField]
        protected List<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt> levelup_soul_num;

        public List<Genius> parent_list;
        public List<Genius> child_list;

        protected GeniusMgr geniusMgr;

        public string Name
        {
            get
            {
                return genius_name[GameSettingMgr.singleton.language];
            }
        }

        public virtual string Intro
        {
            get
            {
                // Turns the two characters backslash and n stored in the text into real line
                // breaks, which the subclasses' Intro relies on when they split on '\n'.
                string str = genius_intro[GameSettingMgr.singleton.language].Replace("\\n", "\n");
                return str;
            }
        }

        public int Level 
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }
        public int MaxLevel 
        {
            get
            {
                return max_level;
            }
            protected set
            {
                max_level = value;
            }
        }

        protected virtual void Start()
        {
            if (geniusMgr == null)
            {
                // The talent sits under a tree object that sits under the manager, hence the
                // grandparent lookup.
                geniusMgr = transform.parent.parent.GetComponent<GeniusMgr>();
            }
        }

        protected virtual void Update()
        {
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        public virtual void TakeEffect()
        {
            // This return only leaves the base method; overrides that call it keep running at
            // level 0 unless they test Level themselves.
            if (Level == 0) return;
            if (geniusMgr == null)
            {
                geniusMgr = transform.parent.parent.GetComponent<GeniusMgr>();
            }
        }

        [OPS.Obfuscator.Attribute.DoNotRename]
        public virtual void TakeEffect(Hero h)
        {
            // Unlike the overload above, this does not check Level; GeniusMgr.TakeEffect calls it
            // only for active talents in active trees.
            if (geniusMgr == null)
            {
                geniusMgr = transform.parent.parent.GetComponent<GeniusMgr>();
            }
        }

        public void SetGenuisInfo(object info_obj)
        {
            gameObject.SetActive(true);

            Dictionary<string, object> dict = info_obj as Dictionary<string, object>;

            if (dict.ContainsKey("level"))
            {
                Level = Convert.ToInt32(dict["level"]);
            }

            if (dict.ContainsKey("maxLevel"))
            {
                MaxLevel = Convert.ToInt32(dict["maxLevel"]);
            }
            // Keys missing from the dictionary leave the current values unchanged. The cap is then
            // kept within the cost list: a saved maxLevel of 7 with five costs becomes 5.
            if(MaxLevel > levelup_soul_num.Count)
            {
                MaxLevel = levelup_soul_num.Count;
            }
        }

        public object GetGeniusInfo()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["index"] = index;
            dict["level"] = Level;
            dict["maxLevel"] = MaxLevel;
            return dict;
        }

        public int RecoverToSoul(object info_obj)
        {
            // Totals the talent's own level costs from saved data: with costs [3, 5, 8] and level
            // 2 it returns 3 + 5 = 8. The manager-level bonus is not included here;
            // GeniusMgr.RecoverGeniusToSoul adds it separately.
            Dictionary<string, object> dict = info_obj as Dictionary<string, object>;
            int level = Convert.ToInt32(dict["level"]);
            int soul_num = 0;
            for (int i = 0; i < level; i++)
            {
                soul_num += levelup_soul_num[i];
            }
            return soul_num;
        }

        public int LevelUpSoul()
        {
            if (geniusMgr == null)
            {
                geniusMgr = transform.parent.parent.GetComponent<GeniusMgr>();
            }

            // -1 marks a capped talent; IsCanLevelUp tests the cap first, so -1 is not compared
            // with the soul count.
            if (Level >= MaxLevel) return -1;

            int soul_num = Level >= levelup_soul_num.Count ?
                levelup_soul_num[levelup_soul_num.Count - 1] : levelup_soul_num[Level];

            // Adds the manager level times soulOfLevelRatio: costs [3, 5, 8], Level 1, manager
            // level 4 and ratio 2 give 5 + 4 * 2 = 13.
            return geniusMgr.level > 0 ? soul_num + geniusMgr.level * geniusMgr.soulOfLevelRatio :
                 soul_num;
        }

        public bool IsCanLevelUp()
        {
            if (geniusMgr == null)
            {
                geniusMgr = transform.parent.parent.GetComponent<GeniusMgr>();
            }

            if (Level >= MaxLevel)
            {
                return false;
            }
            if (geniusMgr.SoulNum >= LevelUpSoul())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        ///  只更新数值和UI显示
        /// </summary>
        public virtual void LevelUp()
        {
            if (geniusMgr == null)
            {
                geniusMgr = transform.parent.parent.GetComponent<GeniusMgr>();
            }

            // Pays before UpgradeLevel because LevelUpSoul reads the manager's level; swapping the
            // two lines would charge the next manager level's bonus. No affordability or cap check
            // happens here, so callers test IsCanLevelUp first.
            geniusMgr.SoulNum -= LevelUpSoul();
            geniusMgr.UpgradeLevel();

            Level++;

            // Activation is what GetTreeInfo saves and what children's IsCanShow reads.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public bool IsCanShow()
        {
            // A talent with no parents can show; otherwise every listed parent must be active.
            if (parent_list == null || parent_list.Count == 0)
            {
                return true;
            }
            for (int i = 0; i < parent_list.Count; i++)
            {
                if (!parent_list[i].gameObject.activeSelf)
                {
                    return false;
                }
            }
            return true;
        }

        public virtual void GameRoundUp(int gameRound)
        {
        }

        public virtual void GeniusEnd()
        {
            if (Level == 0) return;
        }

        public void TestLevelUp()
        {
            if (geniusMgr == null)
            {
                geniusMgr = transform.parent.parent.GetComponent<GeniusMgr>();
            }

            // Raises the talent to MaxLevel without charging soul, but still raises the manager
            // level once per step, so later prices include that bonus.
            for (int i = Level; i < MaxLevel; i++)
            {
                geniusMgr.UpgradeLevel();
                Level++;
            }
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public int GetParentTreeIndex()
        {
            // Position of this talent's tree among the manager's children, the same index the tree
            // has in the saved tree_list.
            return transform.parent.GetSiblingIndex();
        }
    }
}
