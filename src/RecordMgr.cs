/*
 * Holds one save record's progress: rounds, first-run and death flags, difficulty, unlocked
 * equipment, props and entities, and the talent data kept by the child GeniusMgr. LoadRecord fills
 * all of it from a string-keyed dictionary, with defaults for optional keys, and GetRecord writes
 * the same keys back. The unlock lists and recordGameDataInfo stay null until LoadRecord runs, so
 * it must come before GetRecord, ReloadData and the unlock helpers. Rounds use the anti-cheat
 * library's ObscuredInt behind plain int properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
  public class RecordMgr : MonoBehaviour
  {

    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt gameRound_secret = 1;
    public int gameRound { get { return gameRound_secret; } set{ gameRound_secret = value; } }
    public int record_index { get; protected set; }

    public string ownerUniqueId { get; protected set; }
    // 判断主机是否是自己
    public bool IsOwner()
    {
      // True when the loaded owner id matches the lobby's unique id; before LoadRecord the owner
      // id is null.
      return ownerUniqueId == NetworkMgr.gameLobbyCtrl.UniqueId;
    }

    /// <summary>
    /// NonSerialized keeps these runtime values out of Unity's serialized component data, so they
    /// start from their initializers until LoadRecord sets them.
    /// </summary>
    [NonSerialized]
    public bool isFirstTime = true;
    [NonSerialized]
    public bool isGameRoundUp = false;
    [NonSerialized]
    public GeniusMgr geniusMgr = null;
    [NonSerialized]
    public GameDifficultyMode.DifficultyMode gamemode;

    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt nightmare_gameRound_secret = 0;
    public int nightmare_gameRound { get { return nightmare_gameRound_secret; } set{ nightmare_gameRound_secret = value; } }
    [NonSerialized]
    public bool isFirstDeath = false;//标记玩家的第一次死亡

    private DDSystem ddSystem;

    [NonSerialized]
    public bool isHadFortuneGenius = false;

    protected List<string> unLockEquipList;
    protected List<string> unLockPropsList;
    protected List<string> unLockEntity;
    /// <summary>
    /// Extra per-record values read from and written to a nested dictionary; a null source leaves
    /// the seed at 0.
    /// </summary>
    public class RecordGameDataInfo
    {
      // 邪恶猎人的外貌种子
      public int evilHunterAppearanceSeed = 0;
      public RecordGameDataInfo()
      {
        evilHunterAppearanceSeed = 0;
      }
      public RecordGameDataInfo(object dataObj)
      {
        if (dataObj != null)
        {
          Dictionary<string, object> record_obj = dataObj as Dictionary<string, object>;
          evilHunterAppearanceSeed = Convert.ToInt32(record_obj["evilHunterAppearanceSeed"]);
        }
      }
      public object GetRecordGamedataInfo()
      {
        return new Dictionary<string, object>
        {
          {"evilHunterAppearanceSeed", evilHunterAppearanceSeed},
        };
      }
    }
    [NonSerialized]
    public RecordGameDataInfo recordGameDataInfo = null;

    // Use this for initialization
    void Start()
    {

      // Start and each loading method look up DDSystem and GeniusMgr lazily, so LoadRecord and
      // RecoverGeniusToSoul work even if called before Start.
      if (ddSystem == null)
      {
        ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
      }
      if (geniusMgr == null)
      {
        geniusMgr = transform.Find("GeniusMgr").GetComponent<GeniusMgr>();
      }
    }

    public void LoadRecord(object record_obj, string unique_id, int record_index)
    {
      if (geniusMgr == null)
      {
        geniusMgr = transform.Find("GeniusMgr").GetComponent<GeniusMgr>();
      }
      if (ddSystem == null)
      {
        ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
      }
      ownerUniqueId = unique_id;
      this.record_index = record_index;

      Dictionary<string, object> record_dict = record_obj as Dictionary<string, object>;
      gameRound = System.Convert.ToInt32(record_dict["gameRound"]);
      // A stored round of 0 or less becomes 1, the same starting value as the field.
      if (gameRound <= 0) gameRound = 1;
      isFirstTime = System.Convert.ToBoolean(record_dict["isFirstTime"]);
      isGameRoundUp = System.Convert.ToBoolean(record_dict["isGameRoundUp"]);

      // A record without isFirstDeath loads as true, even though a new component starts at false.
      if (record_dict.ContainsKey("isFirstDeath"))
      {
        isFirstDeath = System.Convert.ToBoolean(record_dict["isFirstDeath"]);
      }
      else
      {
        isFirstDeath = true;
      }

      if (record_dict.ContainsKey("DifficultyMode"))
      {
        gamemode = (GameDifficultyMode.DifficultyMode)System.Convert.ToInt32(record_dict["DifficultyMode"]);
      }
      else
      {
        gamemode = GameDifficultyMode.DifficultyMode.Normal;
      }

      // A List<string> is kept by reference. Any other value is read as a list of objects and
      // copied as strings without nulls, so ["sword", null] becomes ["sword"].
      if (record_dict["unLockEquip"] is List<string>)
      {
        unLockEquipList = record_dict["unLockEquip"] as List<string>;
      }
      else
      {
        List<object> list_obj = record_dict["unLockEquip"] as List<object>;
        unLockEquipList = new List<string>();
        foreach (object i in list_obj)
        {
          if (i != null)
          {
            unLockEquipList.Add(i.ToString());
          }
        }
      }
      // A non-empty list goes to the equipment manager; an empty one is replaced by a new list, so
      // it is no longer shared with the dictionary.
      if (unLockEquipList.Count > 0)
      {
        ddSystem.equipMgr.UnLockEquip(unLockEquipList);
      }
      else
      {
        unLockEquipList = new List<string>();
      }

      if (record_dict["unLockProps"] is List<string>)
      {
        unLockPropsList = record_dict["unLockProps"] as List<string>;
      }
      else
      {
        List<object> list_obj = record_dict["unLockProps"] as List<object>;
        unLockPropsList = new List<string>();
        foreach (object i in list_obj)
        {
          if (i != null)
          {
            unLockPropsList.Add(i.ToString());
          }
        }
      }
      if (unLockPropsList.Count > 0)
      {
        ddSystem.propsMgr.UnLockProps(unLockPropsList);
      }
      else
      {
        unLockPropsList = new List<string>();
      }

      // Unlike equipment and props, entities from an object list are merged into any list already
      // held, skipping names already present. A missing key or a string list replaces the list
      // instead.
      if (record_dict.ContainsKey("unLockEntity") == false)
      {
        unLockEntity = new List<string>();
      }
      else if (record_dict["unLockEntity"] is List<string>)
      {
        unLockEntity = record_dict["unLockEntity"] as List<string>;
      }
      else
      {
        if (unLockEntity == null) unLockEntity = new List<string>();
        List<object> list_obj = record_dict["unLockEntity"] as List<object>;
        foreach (object i in list_obj)
        {
          if (i != null)
          {
            string l_name = i.ToString();
            if (unLockEntity.Contains(l_name) == false)
            {
              unLockEntity.Add(l_name);
            }
          }
        }
      }

      // The genius key is read without a check, so every record must carry it; its value goes
      // straight to GeniusMgr.
      geniusMgr.LoadGeniusData(record_dict["genius"]);

      if (record_dict.ContainsKey("recordGameDataInfo"))
      {
        recordGameDataInfo = new RecordGameDataInfo(record_dict["recordGameDataInfo"]);
      }
      else
      {
        recordGameDataInfo = new RecordGameDataInfo();
      }

      //噩梦中的层数
      if (record_dict.ContainsKey("nightmareGameRound"))
      {
        nightmare_gameRound = System.Convert.ToInt32(record_dict["nightmareGameRound"]);
      }
      else
      {
        nightmare_gameRound = 0;
      }
    }

    /// <summary>
    /// Pushes the current unlock lists to the props and equipment managers again, swapping an empty
    /// list for a new one just as LoadRecord does.
    /// </summary>
    public void ReloadData()
    {
      if (unLockPropsList.Count > 0)
      {
        ddSystem.propsMgr.UnLockProps(unLockPropsList);
      }
      else
      {
        unLockPropsList = new List<string>();
      }
      if (unLockEquipList.Count > 0)
      {
        ddSystem.equipMgr.UnLockEquip(unLockEquipList);
      }
      else
      {
        unLockEquipList = new List<string>();
      }
    }

    public object GetRecord()
    {
      // The keys mirror those LoadRecord reads, plus a local-time stamp. The unlock lists go in by
      // reference, so later unlocks also show in a dictionary built earlier.
      return new Dictionary<string, object>
      {
        {"gameRound", gameRound},
        {"isFirstTime", isFirstTime},
        {"time", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm")},
        {"isGameRoundUp", isGameRoundUp},
        {"unLockEquip", unLockEquipList},
        {"unLockProps", unLockPropsList},
        {"unLockEntity", unLockEntity},
        {"DifficultyMode", (int)gamemode},
        {"isFirstDeath", isFirstDeath},
        {"genius", geniusMgr.GetGeniusData()},
        {"nightmareGameRound", nightmare_gameRound},
        {"recordGameDataInfo", recordGameDataInfo.GetRecordGamedataInfo()},
      };
    }

    public int RecoverGeniusToSoul(object record_obj)
    {
      if (geniusMgr == null)
      {
        geniusMgr = transform.Find("GeniusMgr").GetComponent<GeniusMgr>();
      }
      if (ddSystem == null)
      {
        ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
      }
      Dictionary<string, object> record_dict = record_obj as Dictionary<string, object>;
      // Hands only the genius section to GeniusMgr and returns its result.
      return geniusMgr.RecoverGeniusToSoul(record_dict["genius"]);
    }

    // 解锁装备
    public void UnLockEquip(List<string> equip_list)
    {
      for (int i = 0; i < equip_list.Count; ++i)
      {
        // Null or empty names and names already held are skipped, so the list never gains
        // duplicates.
        if (string.IsNullOrEmpty(equip_list[i]) == false && unLockEquipList.Contains(equip_list[i]) == false)
        {
          unLockEquipList.Add(equip_list[i]);
        }
      }
    }

    public void UnLockEquip(List<Equipment> equip_list)
    {
      // Equipment is stored by itemName; null entries and names already held are skipped.
      for (int i = 0; i < equip_list.Count; ++i)
      {
        if (null != equip_list[i] && unLockEquipList.Contains(equip_list[i].itemName) == false)
        {
          unLockEquipList.Add(equip_list[i].itemName);
        }
      }
    }

    public void UnLockEquip(List<EquipmentInfo> equip_list)
    {
      for (int i = 0; i < equip_list.Count; ++i)
      {
        if (equip_list[i] != null && unLockEquipList.Contains(equip_list[i].itemName) == false)
        {
          unLockEquipList.Add(equip_list[i].itemName);
        }
      }
    }

    public object GetUnLockEquip()
    {
      // Returns the live list rather than a copy.
      return unLockEquipList;
    }

    // 解锁武器
    public void UnLockProps(List<string> props_list)
    {
      for (int i = 0; i < props_list.Count; ++i)
      {
        // Only null names are skipped here, so unlike equipment, an empty name can be stored once.
        if (props_list[i] != null && unLockPropsList.Contains(props_list[i]) == false)
        {
          unLockPropsList.Add(props_list[i]);
        }
      }
    }

    public void UnLockProps(List<Props> props_list)
    {
      for (int i = 0; i < props_list.Count; ++i)
      {
        if (null != props_list[i] && unLockPropsList.Contains(props_list[i].itemName) == false)
        {
          unLockPropsList.Add(props_list[i].itemName);
        }
      }
    }

    public void UnLockProps(List<PropsInfo> props_list)
    {
      for (int i = 0; i < props_list.Count; ++i)
      {
        if (props_list[i] != null && unLockPropsList.Contains(props_list[i].itemName) == false)
        {
          unLockPropsList.Add(props_list[i].itemName);
        }
      }
    }

    public object GetUnLockProps()
    {
      
      return unLockPropsList;
    }

    public void UnLockEntityByName(string entity_name)
    {
      // Adds the name once; repeats are ignored.
      if (unLockEntity.Contains(entity_name) == false)
      {
        unLockEntity.Add(entity_name);
      }
    }

    public bool GetIsHadUnLock(string entity_name)
    {
      for(int i = 0; i < unLockEntity.Count; ++i)
      {
        // Exact, case-sensitive match against each unlocked entity name.
        if (unLockEntity[i].Equals(entity_name))
        {
          return true;
        }
      }

      return false;
    }

    public bool GetIsHadContainsUnLock(string entity_name)
    {
      for (int i = 0; i < unLockEntity.Count; ++i)
      {
        // Substring match: a stored "SlimeKing" satisfies a query for "Slime".
        if (unLockEntity[i].Contains(entity_name))
        {
          return true;
        }
      }
      return false;
    }
  }
}
