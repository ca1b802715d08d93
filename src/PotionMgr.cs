/*
 * Registry of potion types that spawns networked potion objects and tracks which types have been
 * identified. Start builds a type-to-info dictionary from potion_prefab_list and loads the default
 * unknown texts, so lookups by type fail before Start. Spawning uses PhotonNetwork.Instantiate
 * with the info's itemName and a fresh random sync seed. Identification lives in the shared
 * PotionInfo.IsHadUsed flags, which can be set per type, for all types, or from a saved list of
 * names, and read back as that list.
 */
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using UnityEngine;

namespace Solvenex
{
    public class PotionMgr : MonoBehaviour
    {
        /// <summary>
        /// NonSerialized, so filled only in Start from UITextCtrl; Potion shows these texts until a
        /// type is identified.
        /// </summary>
        [System.NonSerialized]
        public DictionaryOfGameLanguageAndString DefaultDialog;
        [System.NonSerialized]
        public DictionaryOfGameLanguageAndString DefaultItemName;
        [System.NonSerialized]
        public DictionaryOfGameLanguageAndString DefaultItro;

        #region pool
        //战利品预置的列表
        public List<PotionInfo> potion_prefab_list;                //全部药剂
        /// <summary>
        /// Used for the random positive and negative picks and IsNegativePotion, apart from
        /// potion_prefab_list.
        /// </summary>
        public List<PotionInfo> positive_prefab_list;              //增益药剂
        public List<PotionInfo> negative_prefab_list;              //负面药剂

        //药剂表
        private Dictionary<Potion.PotionType, PotionInfo> potion_dict;

        //产生药剂时候，药剂出生的地方
        private Vector3 born_pos = new Vector3(-50, -50, 0);
        #endregion

        // Use this for initialization
        void Start()
        {
            // Init runs before the text lookups; each type may appear only once in
            // potion_prefab_list, since Dictionary.Add throws on a duplicate key.
            Init();
            
            DefaultDialog = UITextCtrl.Instance.pick_potion_default_str;
            DefaultItemName = UITextCtrl.Instance.unknow_potion;
            DefaultItro = UITextCtrl.Instance.unknow_potion_effect_str;
        }

        private void Init()
        {
            potion_dict = new Dictionary<Potion.PotionType, PotionInfo>();            

            for (int i=0,potion_prefab_count= potion_prefab_list.Count; i < potion_prefab_count; i++)
            {
                PotionInfo pi = potion_prefab_list[i];
                potion_dict.Add(pi.type, pi);
            }
        }

        /// <summary>
        /// 通过药剂类型查找药剂Clone 用于掉落、生成等环节
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Potion GetPotionCloneByType(Potion.PotionType type)
        {
            EntityToken data = new EntityToken();
            // A fresh seed for each spawn is sent as instantiation data, so all clients receive
            // the same value.
            data.sync_seed = Random.Range(int.MinValue + 1, int.MaxValue - 1);
            // Spawns across the network by the info's itemName at born_pos; a type missing from
            // potion_dict throws KeyNotFoundException.
            Potion potion_clone = PhotonNetwork.Instantiate(
                potion_dict[type].itemName, 
                born_pos, 
                Quaternion.identity, 
                0, 
                data.data
                ).GetComponent<Potion>();
            // Strips Unity's "(Clone)" suffix so the object name equals the item name.
            potion_clone.transform.name = potion_clone.transform.name.Replace("(Clone)", string.Empty);
            return potion_clone;
        }

        /// <summary>
        /// 通过药剂的名称查打药剂的clone 用于使用
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Potion GetPotionCloneByName(string name)
        {
            // Enum.Parse throws on a name that is not a PotionType member and matches case.
            return GetPotionCloneByType((Potion.PotionType)System.Enum.Parse(typeof(Potion.PotionType), name));
        }

        /// <summary>
        /// 使用药剂（配合管理器中的接口）
        /// </summary>
        /// <param name="type"></param>
        public void UsePotion(Potion.PotionType type)
        {
            // Marks the shared PotionInfo, so every potion of this type on this client reads as
            // identified.
            potion_dict[type].IsHadUsed = true;
        }

        /// <summary>
        /// 该药剂是否被使用过
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool IsHadUsed(Potion.PotionType type)
        {
            return potion_dict[type].IsHadUsed;
        }

        /// <summary>
        /// 认识所有的药剂
        /// </summary>
        public void IdentifyAllPotion()
        {
            foreach (PotionInfo pi in potion_dict.Values)
            {
                pi.IsHadUsed = true;
            }
        }

        /// <summary>
        /// Returns identified types as enum names, the form SetHadDrinkPotion parses back, e.g. Rum
        /// and Strong_Poison.
        /// </summary>
        public List<string> GetHadDrinkPotion()
        {
            List<string> res = new List<string>();
            foreach (var potion in potion_dict.Keys)
            {
                if (potion_dict[potion].IsHadUsed)
                {
                    res.Add(potion.ToString());
                }
            }
            return res;
        }

        /// <summary>
        /// Only sets flags to true; types not listed keep their state, and an unknown name throws
        /// in Enum.Parse.
        /// </summary>
        public void SetHadDrinkPotion(List<string> result)
        {
            for (int i = 0 ; i< result.Count ; i ++ )
            {
                Potion.PotionType type = (Potion.PotionType)System.Enum.Parse(typeof(Potion.PotionType), result[i]);
                potion_dict[type].IsHadUsed = true;
            }
            
        }

        /// <summary>
        /// 全部是陌生药剂（所有玩家一进入房间的就是全部药剂陌生化）
        /// </summary>
        public void UnIdentifyAllPotion()
        {
            foreach (PotionInfo pi in potion_dict.Values)
            {
                pi.IsHadUsed = false;
            }
        }

        /// <summary>
        /// 是否属于负面药剂
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool IsNegativePotion(Potion.PotionType type)
        {
            // Linear search; a type absent from negative_prefab_list counts as positive.
            foreach (PotionInfo pi in negative_prefab_list)
            {
                if (pi.type == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 随机获取药剂 ***核心方法2 掉落药剂使用的核心方法
        /// </summary>
        /// <returns></returns>
        public Potion GetAllPotionByRandom()
        {
            // The int overload excludes the upper bound, so Count 5 gives indices 0 to 4; an empty
            // list gives index 0 and the indexer throws.
            int i = Random.Range(0, potion_prefab_list.Count);
            PotionInfo pi = potion_prefab_list[i];
            return GetPotionCloneByType(pi.type);
        }

        /// <summary>
        /// 随机获取好药剂
        /// </summary>
        /// <returns></returns>
        public Potion GetAllPositivePotionByRandom()
        {
            int i = Random.Range(0, positive_prefab_list.Count);
            PotionInfo pi = positive_prefab_list[i];
            return GetPotionCloneByType(pi.type);
        }

        /// <summary>
        /// 随机获取负面药剂
        /// </summary>
        /// <returns></returns>
        public Potion GetAllNegativePotionByRandom()
        {
            int i = Random.Range(0, negative_prefab_list.Count);
            PotionInfo pi = negative_prefab_list[i];
            return GetPotionCloneByType(pi.type);
        }

        /// <summary>
        /// 按名字获取药剂
        /// </summary>
        /// <param name="item_name"></param>
        /// <returns></returns>
        public Potion GetAllPotionByName(string item_name)
        {
            // Scans potion_prefab_list rather than the dictionary, so an unknown name returns null
            // instead of throwing.
            PotionInfo target_info = null;
            foreach (PotionInfo pi in potion_prefab_list)
            {
                if (pi.itemName.Equals(item_name))
                {
                    target_info = pi; break;
                }
            }

            if (target_info != null)
            {
                EntityToken data = new EntityToken();
                data.sync_seed = Random.Range(int.MinValue + 1, int.MaxValue - 1);
                Potion potion_clone = PhotonNetwork.Instantiate(target_info.itemName, born_pos, Quaternion.identity, 0, data.data).GetComponent<Potion>();
                potion_clone.transform.name = potion_clone.transform.name.Replace("(Clone)", string.Empty);
                return potion_clone;
            }
            return null;
        }

        /// <summary>
        /// Spawns num copies, each with its own seed; returns an empty list for an unknown name or
        /// num of 0 or less.
        /// </summary>
        public List< Item > GetAllPotionByName(string item_name, int num)
        {
            List< Item > items = new List<Item>();
            PotionInfo target_info = null;
            foreach (PotionInfo pi in potion_prefab_list)
            {
                if (pi.itemName.Equals(item_name))
                {
                    target_info = pi; break;
                }
            }

            if (target_info != null)
            {
                for (int i = 0; i < num; ++i)
                {
                    EntityToken data = new EntityToken();
                    data.sync_seed = Random.Range(int.MinValue + 1, int.MaxValue - 1);
                    Potion potion_clone = PhotonNetwork.Instantiate(target_info.itemName, born_pos, Quaternion.identity, 0, data.data).GetComponent<Potion>();
                    potion_clone.transform.name = potion_clone.transform.name.Replace("(Clone)", string.Empty);
                    items.Add(potion_clone);
                }
                
            }
            return items;
        }

        public void DeletePotionList(List<string> potionList) {
            // Walks backward so removals don't skip entries; only potion_prefab_list shrinks, so
            // removed types still resolve by type and stay in the positive and negative lists.
            for (int i = potion_prefab_list.Count - 1; i >= 0; --i)
            {
                PotionInfo pi = potion_prefab_list[i];
                if (potionList.Contains(pi.itemName))
                {
                    potion_prefab_list.Remove(pi);
                }
            }
        }
    }
}
