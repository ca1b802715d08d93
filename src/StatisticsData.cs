/*
 * Collects per-player match statistics and turns them into scores. A lazily created singleton
 * holds a dictionary of PersonalStatisticsData records keyed by player unique id, plus one shared
 * game clock. Heroes are registered with AddStatisticsPersonalData, gameplay code raises the
 * counters, and the lookup methods copy the shared clock into a record before returning it.
 * GetRealScore weights and caps the counters, then adjusts for difficulty, round, play time and
 * stage; GetMVPScore and GetTaskScore add sanity limits on top. The data is exported and imported
 * as nested object dictionaries (GetStatisticsData/SetStatisticsData) or as a damage-only JSON
 * string (GetDamageJson/SetDamageJson).
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Solvenex {
    /// <summary>
    /// Owns the per-player records and the shared game time; only reachable through Instance
    /// because the constructor is private.
    /// </summary>
    public class StatisticsData {
        #region 玩家数据
        /// <summary>
        /// 玩家统计数据类
        /// </summary>
        public class PersonalStatisticsData {                   
            /// <summary>
            /// Counters are held as Anti-Cheat Toolkit obscured values, which keep the number
            /// masked in memory; the public int/float properties below convert implicitly on every
            /// read and write.
            /// </summary>
            private ObscuredFloat total_time_secret = 0;
            private ObscuredInt total_damage_secret = 0;    //总伤害
            private ObscuredInt kill_boss_num_secret = 0;    //击杀BOSS数量
            private ObscuredInt drink_potion_secret = 0;     //喝药次数
            private ObscuredInt pick_money_secret = 0;       //捡钱次数      
            private ObscuredInt kill_monster_with_prop_secret = 0;  //使用道具杀怪数量
            private ObscuredInt revive_num_secret = 0;               //复活数量
            private ObscuredInt kill_monster_num_secret = 0;        //击败怪物数量
            private ObscuredInt gamble_num_secret = 0;              //赌博次数
            private ObscuredInt pick_passive_prop_num_secret = 0;   //捡拾被动道具数量
            private ObscuredInt recover_num_secret = 0;             //回血次数
            private ObscuredInt received_damage_secret = 0;           //承受的总伤害
            private ObscuredInt die_num_secret = 0;               //死亡次数
            private ObscuredInt robber_num_secret = 0;            //抢劫成功次数
            private ObscuredInt sacrifice_num_secret = 0;         //牺牲次数
            private ObscuredInt spirit_num_secret = 0;            //向精灵贡献的道具
            private ObscuredInt summon_num_secret = 0;            //召唤次数
            private ObscuredInt pick_soul_secret = 0;             //拾获灵魂
            private ObscuredInt kill_player_num_secret = 0;       //玩家击杀
            private ObscuredInt beKilled_num_secret = 0;          //被杀
            private ObscuredInt pvp_rank_secret = 0;              //pvp排名

            public bool is_owner;  //是否是当前玩家             
            public bool is_cheat; //是不是掉下线的 或者有用双倍经验卡的(判断是不是在没有加入房间的时候，断线重连了)
            /// <summary>
            /// Not set by the counters themselves: the outer class copies its shared clock in here
            /// each time a record is fetched, and GetMVPScore overwrites it.
            /// </summary>
            public float total_time { // total_time_secret
                get { return total_time_secret; }
                set { total_time_secret = value; }
            }    //时间            
            public int total_damage {   // total_damage_secret
                get { return total_damage_secret; }
                set { total_damage_secret = value; }
            }    //总伤害            
            public int kill_boss_num {  // kill_boss_num_secret
                get { return kill_boss_num_secret; }
                set { kill_boss_num_secret = value; }
            }   //击杀BOSS数量
            public int drink_potion {  // drink_potion_secret
                get { return drink_potion_secret; }
                set { drink_potion_secret = value; }
            }      //喝药次数            
            public int pick_money { // pick_money_secret
                get { return pick_money_secret; }
                set { pick_money_secret = value; }
            }        //捡钱次数            
            public int kill_monster_with_prop { // kill_monster_with_prop_secret
                get { return kill_monster_with_prop_secret; }
                set { kill_monster_with_prop_secret = value; }
            }   //使用道具杀怪数量
            public int revive_num { // revive_num_secret
                get { return revive_num_secret; }
                set { revive_num_secret = value; }
            }                //复活数量
            public int kill_monster_num { // kill_monster_num_secret
                get { return kill_monster_num_secret; }
                set { kill_monster_num_secret = value; }
            }         //击杀怪物数量
            public int gamble_num { // gamble_num_secret
                get { return gamble_num_secret; }
                set { gamble_num_secret = value; }
            }               //赌博次数
            public int pick_passive_prop_num { // pick_passive_prop_num_secret
                get { return pick_passive_prop_num_secret; }
                set {
                    // While a profile is loading, writes through this property are dropped.
                    // ClearData and SetData assign the backing field directly, so they are not
                    // affected by this check.
                    if (!GameSettingMgr.singleton.isLoadProfile) {
                        pick_passive_prop_num_secret = value;
                    }
                }
            }   //捡拾被动道具数量
            public int recover_num { // recover_num_secret
                get { return recover_num_secret; }
                set { recover_num_secret = value; }
            }              //回血次数
            public int received_damage { // received_damage_secret
                get { return received_damage_secret; }
                set { received_damage_secret = value; }
            }            //承受的总伤害
            public int die_num { // die_num_secret
                get { return die_num_secret; }
                set { die_num_secret = value; }
            }                //死亡次数
            public int robber_num { // robber_num_secret
                get { return robber_num_secret; }
                set { robber_num_secret = value; }
            }             //抢劫成功的次数
            public int sacrifice_num { // sacrifice_num_secret
                get { return sacrifice_num_secret; }
                set { sacrifice_num_secret = value; }
            }          //牺牲次数
            public int spirit_num { // spirit_num_secret
                get { return spirit_num_secret; }
                set { spirit_num_secret = value; }
            }               //向精灵贡献的道具次数
            public int summon_num { // summon_num_secret
                get { return summon_num_secret; }
                set { summon_num_secret = value; }
            }             //召唤次数
            public int pick_soul { // pick_soul_secret
                get { return pick_soul_secret; }
                set { pick_soul_secret = value; }
            }              //拾获灵魂
            public int kill_player_num { // kill_player_num_secret
                get { return kill_player_num_secret; }
                set { kill_player_num_secret = value; }
            }        //玩家击杀
            public int beKilled_num { // beKilled_num_secret
                get { return beKilled_num_secret; }
                set { beKilled_num_secret = value; }
            }           //被杀
            public int pvp_rank { // pvp_rank_secret
                get { return pvp_rank_secret; }
                set { pvp_rank_secret = value; }
            }               //pvp排名
            /// <summary>
            /// Filled by StatisticsData.AddDefeatBoss, which appends the same name to every
            /// player's list, so duplicates are kept in order of defeat.
            /// </summary>
            public List<string> defeat_boss_list;   //击败Boss的名称
            /// <summary>
            /// Counts per monster name, raised by StatisticsData.AddDefeatMonster for all players
            /// at once.
            /// </summary>
            public Dictionary<string, int> defeat_monster_dic;  //击败小怪的名称，还有数量
            public string lcUserId { get; protected set; }          //lcUserId
            public string weapon { get; protected set; }            //武器名称
            public string armor { get; protected set; }             //护甲名称

            /// <summary>
            /// Compared against team_type in StatisticsData.SetStatisticsRank; -1 after ClearData,
            /// so a fresh record matches no real team.
            /// </summary>
            public int index { get; protected set; }              //该玩家处于的队伍阵营（pvp TeamIndex / pve PlayerIndex） 
            public string nickName { get; protected set; }        //该玩家昵称

            /// <summary>
            /// A blank record: all counters zero, empty collections and strings, index -1.
            /// </summary>
            public PersonalStatisticsData() {
                ClearData();
            }

            /// <summary>
            /// Builds a record from a dictionary in the shape SetData reads; total_time is not part
            /// of that data and keeps its initial 0.
            /// </summary>
            public PersonalStatisticsData(object data_obj) {
                SetData(data_obj);
            }
            /// <summary>
            /// Resets every field to its empty state; index is set to -1 instead of 0 so an
            /// unassigned player is not taken for team or slot 0.
            /// </summary>
            private void ClearData() {
                total_time = 0;
                total_damage_secret = 0;
                kill_boss_num_secret = 0;
                drink_potion_secret = 0;
                pick_money_secret = 0;
                kill_monster_with_prop_secret = 0;
                revive_num_secret = 0;
                kill_monster_num_secret = 0;
                gamble_num_secret = 0;
                pick_passive_prop_num_secret = 0;
                recover_num_secret = 0;
                received_damage_secret = 0;
                die_num_secret = 0;
                robber_num_secret = 0;
                sacrifice_num_secret = 0;
                spirit_num_secret = 0;
                summon_num_secret = 0;
                pick_soul = 0;
                kill_player_num = 0;
                beKilled_num = 0;
                pvp_rank = 0;

                defeat_boss_list = new List<string>();
                defeat_monster_dic = new Dictionary<string, int>();

                lcUserId = string.Empty;
                weapon = string.Empty;
                armor = string.Empty;

                index = -1;
                nickName = string.Empty;
            }
            /// <summary>
            /// Flattens the record into a Dictionary&lt;string, object&gt; for export. total_time
            /// is left out because the outer class stores it once for the whole game; the two
            /// collections are stored as references, not copies.
            /// </summary>
            public object GetData() {
                Dictionary<string, object> data_dict = new Dictionary<string, object>();
                data_dict["total_damage"] = this.total_damage;
                data_dict["kill_boss_num"] = this.kill_boss_num;
                data_dict["drink_potion"] = this.drink_potion;
                data_dict["pick_money"] = this.pick_money;
                data_dict["kill_monster_with_prop"] = this.kill_monster_with_prop;
                data_dict["revive_num"] = this.revive_num;
                data_dict["kill_monster_num"] = this.kill_monster_num;
                data_dict["gamble_num"] = this.gamble_num;
                data_dict["pick_passive_prop_num"] = this.pick_passive_prop_num;
                data_dict["recover_num"] = this.recover_num;
                data_dict["received_damage"] = this.received_damage;
                data_dict["die_num"] = this.die_num;
                data_dict["robber_num"] = this.robber_num;
                data_dict["sacrifice_num"] = this.sacrifice_num;
                data_dict["spirit_num"] = this.spirit_num;
                data_dict["summon_num"] = this.summon_num;
                data_dict["pick_soul"] = this.pick_soul;
                data_dict["kill_player_num"] = this.kill_player_num;
                data_dict["beKilled_num"] = this.beKilled_num;
                data_dict["pvp_rank"] = this.pvp_rank;

                data_dict["defeat_boss_list"] = this.defeat_boss_list;
                data_dict["defeat_monster_dic"] = this.defeat_monster_dic;

                data_dict["weapon"] = this.weapon;
                data_dict["armor"] = this.armor;
                data_dict["lcUserId"] = this.lcUserId;

                data_dict["index"] = this.index;
                data_dict["nickName"] = this.nickName;

                return data_dict;
            }

            /// <summary>
            /// Precondition: data_obj must be a Dictionary&lt;string, object&gt; containing every
            /// key GetData writes; a missing key throws KeyNotFoundException, and a non-dictionary
            /// gives null and fails on the first lookup.
            /// </summary>
            public void SetData(object data_obj) {
                Dictionary<string, object> data_dict = data_obj as Dictionary<string, object>;

                // Convert.ToInt32 accepts whatever numeric type the source produced (long, double,
                // string) and rounds doubles to the nearest integer.
                total_damage_secret = System.Convert.ToInt32(data_dict["total_damage"]);
                kill_boss_num_secret = System.Convert.ToInt32(data_dict["kill_boss_num"]);
                drink_potion_secret = System.Convert.ToInt32(data_dict["drink_potion"]);
                pick_money_secret = System.Convert.ToInt32(data_dict["pick_money"]);
                kill_monster_with_prop_secret = System.Convert.ToInt32(data_dict["kill_monster_with_prop"]);
                revive_num_secret = System.Convert.ToInt32(data_dict["revive_num"]);
                kill_monster_num_secret = System.Convert.ToInt32(data_dict["kill_monster_num"]);
                gamble_num_secret = System.Convert.ToInt32(data_dict["gamble_num"]);
                // Writes the backing field so the profile-loading guard on pick_passive_prop_num
                // does not block the import.
                pick_passive_prop_num_secret = System.Convert.ToInt32(data_dict["pick_passive_prop_num"]);
                recover_num_secret = System.Convert.ToInt32(data_dict["recover_num"]);
                received_damage_secret = System.Convert.ToInt32(data_dict["received_damage"]);
                die_num_secret = System.Convert.ToInt32(data_dict["die_num"]);
                robber_num_secret = System.Convert.ToInt32(data_dict["robber_num"]);
                sacrifice_num_secret = System.Convert.ToInt32(data_dict["sacrifice_num"]);
                spirit_num_secret = System.Convert.ToInt32(data_dict["spirit_num"]);
                summon_num_secret = System.Convert.ToInt32(data_dict["summon_num"]);
                pick_soul = System.Convert.ToInt32(data_dict["pick_soul"]);
                kill_player_num = System.Convert.ToInt32(data_dict["kill_player_num"]);
                beKilled_num = System.Convert.ToInt32(data_dict["beKilled_num"]);
                pvp_rank = System.Convert.ToInt32(data_dict["pvp_rank"]);

                defeat_boss_list = new List<string>();
                // The boss list must arrive as List<object> and the monster map as
                // Dictionary<string, object>, which is the shape of a generic object deserializer;
                // the typed List<string> and Dictionary<string, int> that GetData stores would
                // fail these casts.
                List<object> boss_list = (List<object>)data_dict["defeat_boss_list"];
                for (int i = 0; i < boss_list.Count; i++) {
                    defeat_boss_list.Add((string)boss_list[i]);
                }
                defeat_monster_dic = new Dictionary<string, int>();
                // Each count is converted separately because the source values may be boxed as
                // long or double rather than int.
                Dictionary<string, object> monster_dic = (Dictionary<string, object>)data_dict["defeat_monster_dic"];
                foreach (string name in monster_dic.Keys) {
                    string key = name;
                    int value = System.Convert.ToInt32(monster_dic[name]);
                    defeat_monster_dic.Add(key, value);
                }

                weapon = (string)data_dict["weapon"];
                armor = (string)data_dict["armor"];

                lcUserId = (string)data_dict["lcUserId"];
                index = System.Convert.ToInt32(data_dict["index"]);
                nickName = (string)data_dict["nickName"];
            }

            /// <summary>
            /// Refreshes identity fields from the hero without touching any counter, so
            /// re-registering a hero mid-game keeps its statistics. A null weapon, armor or owner
            /// player leaves the previous value in place.
            /// </summary>
            public void ResetData(Hero hero) {
                lcUserId = hero.UserUniqueID;
                if (hero.Weapon != null) {
                    weapon = hero.Weapon.itemName;
                }
                if (hero.Armor != null) {
                    armor = hero.Armor.itemName;
                }
                index = hero.PlayerIndex;
                if (hero.OwnerPlayer != null) {
                    nickName = hero.OwnerPlayer.NickName;
                }
            }
            /// <summary>
            /// Example: 12 monsters, 30 money pickups, 2 souls, 4500 damage dealt and 800 received
            /// give "12_30_2_4500_800".
            /// </summary>
            public string GetAllDataAsString() {    //获取用于做统计的字符串 1_2_3_5_100 对应 confectionery_randomed/nativeItemDropped
                string str = kill_monster_num + "_" + pick_money + "_" + pick_soul + "_" + total_damage + "_" + received_damage;
                return str;
            }
            /// <summary>
            /// Same underscore format with six fields; for 3 kills, 1 death, 40 pickups, 9000
            /// damage, 2500 received and rank 2 it gives "3_1_40_9000_2500_2".
            /// </summary>
            public string GetAllPVPDataAsString() {    //获取用于做统计的字符串 1_2_3_4_20 对应 confectionery_pvp_outcome
                string str = kill_player_num + "_" + beKilled_num + "_" + pick_money + "_" + total_damage + "_" + received_damage + "_" + pvp_rank;
                return str;
            }
            /// <summary>
            /// Score without the play-time factor. Anything at or above 50000 is treated as
            /// implausible and replaced by a random value from 1000 to 9999, since Random.Range
            /// excludes its int upper bound.
            /// </summary>
            public int GetTaskScore() {
                float final_score;
                final_score = GetRealScore(false);
                if (final_score >= 50000) {
                    return UnityEngine.Random.Range(1000, 10000);
                }
                return (int)final_score;

            }
            /// <summary>
            /// Score with the play-time factor, guarded twice: a game shorter than 12 minutes on
            /// Normal, or 15 minutes on any other mode, returns a small random score instead.
            /// </summary>
            public int GetMVPScore() {
                //增加对作弊的防范
                total_time = StatisticsData.Instance.total_time;
                if (DDSystem.Instance.gameDataMgr.GetGameMode() == GameDifficultyMode.DifficultyMode.Normal) {
                    if (total_time <= 720) {
                        Debug.LogWarning("Cheat time too short");
                        // Sets this record's time to two hours before returning the random score;
                        // the shared clock in StatisticsData is not changed.
                        total_time = 7200;
                        // Int Random.Range excludes the upper bound, so the result is 1000 to 1999
                        // here and 2000 to 2999 in the branch below.
                        return UnityEngine.Random.Range(1000, 2000);
                    }
                }
                else {
                    if (total_time <= 900) {
                        Debug.LogWarning("Cheat time too short");
                        total_time = 7200;
                        return UnityEngine.Random.Range(2000, 3000);
                    }
                }
                float final_score;
                final_score = GetRealScore(true);
                //加严打击外挂
                if (final_score >= 50000) {
                    Debug.LogWarning("分数过高,应该是作弊");
                    // Random value from 5000 to 5999 replaces a computed score of 50000 or more.
                    return UnityEngine.Random.Range(5000, 6000);
                }
                return (int)final_score;
            }
            /// <summary>
            /// Sums weighted, individually capped counters, subtracts penalties, then applies the
            /// time, difficulty and hidden-stage multipliers and a floor of 20. Example without
            /// time effect on Normal: 30000 damage gives 3000, 10 bosses give 5000 capped to 4000,
            /// 5000 damage received subtracts 1000, and 3 rounds add 900, for 6900 before
            /// record-level and other terms.
            /// </summary>
            public int GetRealScore(bool isTimeEffect) {
                float final_score = 0;
                float score = 0;
                //伤害
                score = this.total_damage * 0.1f;
                if (score > 50000) {
                    score = 50000;
                }
                final_score += score;
                //击杀boss
                score = this.kill_boss_num * 500;
                if (score > 4000) {
                    score = 4000;
                }
                final_score += score;
                //喝药
                score = this.drink_potion * 50;
                if (score > 1500) {
                    score = 1500;
                }
                final_score += score;
                //捡钱
                score = this.pick_money * 2;
                if (score > 1000) {
                    score = 1000;
                }
                final_score += score;
                //击杀怪物
                score = this.kill_monster_num * 2;
                if (score > 2000) {
                    score = 2000;
                }
                final_score += score;
                //赌博
                score = this.gamble_num * 30;
                if (score > 1000) {
                    score = 1000;
                }
                final_score += score;
                //抢劫
                score = this.robber_num * 10;
                if (score > 1000) {
                    score = 1000;
                }
                final_score += score;
                //召唤
                score = this.summon_num * 30;
                if (score > 1000) {
                    score = 1000;
                }
                final_score += score;
                //被动道具
                score = this.pick_passive_prop_num * 50;
                if (score > 2500) {
                    score = 2500;
                }
                // The sum of all capped terms can reach 64600, so the 50000 checks in the callers
                // can be crossed with honest caps alone.
                final_score += score;

                //牺牲
                score = this.sacrifice_num * 300;
                final_score += score;
                //精灵
                score = this.spirit_num * 70;
                if (score > 600) {
                    score = 600;
                }
                final_score += score;

                //承受的伤害
                final_score -= this.received_damage * 0.2f;
                //LegendaryRecord
                DDSystem sys = GameObject.Find("system").GetComponent<DDSystem>();
                int legendaryRecord = sys.gameDataMgr.GetRecordLevel();
                // Each record level subtracts 50 points.
                final_score -= legendaryRecord * 50;
                //游戏轮次
                int game_round = sys.gameDataMgr.GetGameRound();
                // Rounds beyond the tenth add nothing, so this term is at most 3000.
                if (game_round >= 10) {
                    game_round = 10;
                }
                final_score += game_round * 300;
                if (isTimeEffect) {
                    //游戏时间
                    int minute = (int)total_time / 60;
                    // Linear in minutes: 20 minutes or less gives 1.3, 40 gives 1.0, 60 gives 0.7,
                    // and past about 73 minutes the clamp below holds it at 0.5.
                    float factor = 1.3f - 0.6f * (minute - 20) / (40 - 0);
                    if (factor >= 1.3f) {
                        factor = 1.3f;
                    }
                    if (factor <= 0.5f) {
                        factor = 0.5f;
                    }
                    final_score *= factor;
                }
                // The difficulty multiplier comes after the time factor; the hidden-stage bonus
                // and the floor of 20 come after both.
                final_score = GetScoreWithFactor(final_score);
                if (sys.stageCtrl.level == StageLevel.level_hidden) {
                    // Hidden stage adds 10% rounded up: 5000 becomes 5500, 1001 becomes 1102.
                    final_score = Mathf.CeilToInt(final_score * 1.1f);
                }
                if (final_score < 20) {
                    final_score = 20;
                }
                return (int)final_score;
            }

            /// <summary>
            /// Scales by the mode from GameDifficultyMode's singleton and rounds up: Nightmare
            /// ×1.2, Easy ×0.5, Hell ×1.5; Normal and any unlisted mode return the input unchanged.
            /// Example: 1001 on Easy gives 500.5, which rounds up to 501.
            /// </summary>
            private float GetScoreWithFactor(float totalScore) {
                float final_score = totalScore;
                switch (GameDifficultyMode.getSingleton().Mode) {
                    case GameDifficultyMode.DifficultyMode.Normal:
                        break;
                    case GameDifficultyMode.DifficultyMode.Nightmare:
                        final_score = Mathf.CeilToInt(totalScore * 1.2f);
                        break;
                    case GameDifficultyMode.DifficultyMode.Easy:
                        final_score = Mathf.CeilToInt(totalScore * 0.5f);
                        break;
                    case GameDifficultyMode.DifficultyMode.Hell:
                        final_score = Mathf.CeilToInt(totalScore * 1.5f);
                        break;
                }
                return final_score;
            }
            /// <summary>
            /// A null weapon clears the name to empty.
            /// </summary>
            public void ChangeWeapon(Equipment equipment) {
                if (equipment == null) {
                    weapon = string.Empty;
                    return;
                }
                weapon = equipment.itemName;
            }
            /// <summary>
            /// A null armor keeps the previous armor name, unlike ChangeWeapon, which clears it.
            /// </summary>
            public void ChangeArmor(Equipment equipment) {
                if (equipment == null) {
                    return;
                }
                armor = equipment.itemName;
            }

        }

        #endregion
        /// <summary>
        /// Once true, the total_time setter drops positive values, freezing the clock; ClearData
        /// sets it back to false.
        /// </summary>
        public bool isGameOver { get; set; }        //是否结束了游戏
        private ObscuredFloat total_time_secret = 0;
        /// <summary>
        /// Shared game clock for all players. After game over, positive assignments are ignored but
        /// zero or negative ones are still stored, so a reset to 0 always takes effect.
        /// </summary>
        public float total_time {  //game time
            get { return total_time_secret; }
            set {
                if (isGameOver && value > 0) {  //游戏结束 不再计算游戏时间
                    return;
                }
                total_time_secret = value;
            }
        }    

        /// <summary>
        /// Keyed by the hero's unique id, which is also written into each record's lcUserId by
        /// ResetData.
        /// </summary>
        private Dictionary<string, PersonalStatisticsData> _statisticsData_dict;
        public Dictionary<string, PersonalStatisticsData> statisticsData_dict {
            get {
                return _statisticsData_dict;
            }
        }

        //统计的数据数量 一般为4个
        public int DataCount {
            get {
                return _statisticsData_dict.Count;
            }
        }
          
        private static StatisticsData m_instance;

        private StatisticsData() {
            _statisticsData_dict = new Dictionary<string, PersonalStatisticsData>();
        }
        /// <summary>
        /// Creates the singleton on first use, and again if its dictionary is null, which replaces
        /// all stored records and the clock with empty ones.
        /// </summary>
        public static StatisticsData Instance {
            get {
                if (m_instance == null || m_instance._statisticsData_dict == null) {
                    m_instance = new StatisticsData();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// Adds a blank record only if the id is new, then refreshes its identity fields; calling
        /// it again for the same hero keeps existing counters.
        /// </summary>
        public void AddStatisticsPersonalData(Hero hero) {
            if (!_statisticsData_dict.ContainsKey(hero.UserUniqueID)) {
                _statisticsData_dict.Add(hero.UserUniqueID, new PersonalStatisticsData());
            }
            _statisticsData_dict[hero.UserUniqueID].ResetData(hero);
        }

        /// <summary>
        /// An unknown id returns a new detached record that is not added to the dictionary, so
        /// changes to it are not kept. For a known id the shared clock is copied in first.
        /// </summary>
        public PersonalStatisticsData GetStatisticsPersonalData(string lcUserId) {
            if (_statisticsData_dict.ContainsKey(lcUserId)) {
                PersonalStatisticsData psd = _statisticsData_dict[lcUserId];
                psd.total_time = this.total_time;  //每次更新总时间 
                return psd;
            }         
            return new PersonalStatisticsData();
        }

        /// <summary>
        /// Finds the local player by the lobby's unique id. An empty dictionary or an id with no
        /// entry returns a detached blank record rather than null.
        /// </summary>
        public PersonalStatisticsData GetOwnerStatisticsPersonalData() {
            if (_statisticsData_dict == null || _statisticsData_dict.Count <= 0) {
                return new PersonalStatisticsData();
            }
            if (_statisticsData_dict.ContainsKey(NetworkMgr.gameLobbyCtrl.UniqueId)) {   //正常情况下 应该key一样都是_id
                PersonalStatisticsData psd = _statisticsData_dict[NetworkMgr.gameLobbyCtrl.UniqueId];    //此时唯一判断依据 为key
                psd.total_time = this.total_time;  //每次更新总时间 
                return psd;
            }
            return new PersonalStatisticsData();
        }
        /// <summary>
        /// Sets the rank on every record whose index equals team_type, so all members of a team
        /// share one rank.
        /// </summary>
        public void SetStatisticsRank(int team_type, int rank_num) {
            if (_statisticsData_dict == null || _statisticsData_dict.Count <= 0) {
                return;
            }

            foreach (var pData in _statisticsData_dict.Values) {
                if (pData.index == team_type) {
                    pData.pvp_rank = rank_num;
                }
            }
        }
        /// <summary>
        /// Serializes four combat counters per player into JSON keyed by lcUserId, for example
        /// {"id":{"totalDamage":900,"killNum":2,"receivedDamage":300,"beKillNum":1}}. Two records
        /// with the same lcUserId would make Add throw.
        /// </summary>
        public string GetDamageJson() {
            Dictionary<string, Dictionary<string, int>> remote_dmg_dict = new Dictionary<string, Dictionary<string, int>>();
            foreach (PersonalStatisticsData pData in _statisticsData_dict.Values) {
                remote_dmg_dict.Add(pData.lcUserId, new Dictionary<string, int>() {
                    { "totalDamage",pData.total_damage},
                    { "killNum",pData.kill_player_num},
                    { "receivedDamage",pData.received_damage},
                    { "beKillNum",pData.beKilled_num }
                });
            }
            return JsonConvert.SerializeObject(remote_dmg_dict);
        }

        /// <summary>
        /// Applies a GetDamageJson string onto existing records. Ids not in the dictionary update a
        /// detached record, so they change nothing, and unrecognized inner keys are skipped.
        /// </summary>
        public void SetDamageJson(string dicStr) {
            Dictionary<string, Dictionary<string, int>> remote_dmg_dict = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, int>>>(dicStr);
            foreach (KeyValuePair<string, Dictionary<string, int>> dmg_data in remote_dmg_dict) {
                string keyStr = dmg_data.Key;
                // Going through GetStatisticsPersonalData also copies the current shared clock
                // into each matched record.
                PersonalStatisticsData pData = Instance.GetStatisticsPersonalData(keyStr);    //每次更新总时间 
                foreach (KeyValuePair<string, int> dmg in dmg_data.Value) {
                    if (dmg.Key == "totalDamage") {
                        pData.total_damage = dmg.Value;
                    }
                    else if (dmg.Key == "killNum") {
                        pData.kill_player_num = dmg.Value;
                    }
                    else if (dmg.Key == "receivedDamage") {
                        pData.received_damage = dmg.Value;
                    }
                    else if (dmg.Key == "beKillNum") {
                        pData.beKilled_num = dmg.Value;
                    }
                }
            }
        }
        /// <summary>
        /// Appends the boss to every registered player's list, not only the player who landed the
        /// kill; a null list is created first.
        /// </summary>
        public void AddDefeatBoss(string name) {   //这是重新设置 Boss地址时用的 统一统计
            foreach (PersonalStatisticsData pData in _statisticsData_dict.Values) {
                if (pData.defeat_boss_list == null) {
                    pData.defeat_boss_list = new List<string>();
                }
                pData.defeat_boss_list.Add(name);
            }
        }
        
        /// <summary>
        /// Returns the live list of the local player's record, so changes by the caller change the
        /// stored data; with no local record this is a new empty list.
        /// </summary>
        public List<string> GetDefeatBoss() {
            PersonalStatisticsData pData = this.GetOwnerStatisticsPersonalData();
            if (pData.defeat_boss_list != null) {
                return pData.defeat_boss_list;
            }
            return new List<string>();
        }
        /// <summary>
        /// Raises the monster's count for every registered player, starting it at 1 the first time
        /// that name is seen.
        /// </summary>
        public void AddDefeatMonster(string monsterName) {   //这是重新设置 monsterName地址时用的 统一统计
            foreach (PersonalStatisticsData pData in _statisticsData_dict.Values) {
                if (pData.defeat_monster_dic == null) {
                    pData.defeat_monster_dic = new Dictionary<string, int>();
                }
                if (!pData.defeat_monster_dic.ContainsKey(monsterName)) {
                    pData.defeat_monster_dic.Add(monsterName, 1);
                }
                else {
                    pData.defeat_monster_dic[monsterName]++;
                }
            }
        }      
        /// <summary>
        /// Formats the shared clock as zero-padded hh:mm:ss after dropping the fraction. Example:
        /// 3725 seconds gives 62 minutes and 5 seconds, then 1 hour and 2 minutes, so "01:02:05";
        /// 100 hours or more prints more than two hour digits.
        /// </summary>
        public string GetTotalTimeString() {  //hour:min:sec
            int hour = 0;
            int minute = 0;
            int sec = (int)total_time;
            if (sec >= 60) {
                minute = sec / 60;
                sec %= 60;
            }
            if (minute >= 60) {
                hour = minute / 60;
                minute %= 60;
            }
            return hour.ToString("00") + ":" + minute.ToString("00") + ":" + sec.ToString("00");
        }
      
        /// <summary>
        /// Exports the clock and one GetData dictionary per player, keyed by the record's lcUserId
        /// rather than the dictionary key.
        /// </summary>
        public object GetStatisticsData() {
            Dictionary<string, object> data_dict = new Dictionary<string, object>();
            data_dict["total_time"] = total_time;   //game time

            Dictionary<string, object> personal_dict = new Dictionary<string, object>();
            foreach (PersonalStatisticsData personal_data in this._statisticsData_dict.Values) {
                personal_dict.Add(personal_data.lcUserId, personal_data.GetData());
            }
            data_dict["personal_data"] = personal_dict;
            return data_dict;
        }

        /// <summary>
        /// Replaces the current state with an exported snapshot. data_obj must be a
        /// Dictionary&lt;string, object&gt;; any other type gives null and the first ContainsKey
        /// throws.
        /// </summary>
        public void SetStatisticsData(object data_obj) {
            Debug.Log("SetStatisticsData");
            Dictionary<string, object> data_dict = data_obj as Dictionary<string, object>;

            //remote数据里面不一定包含total——time

            if (data_dict.ContainsKey("total_time")) {
                // Convert.ToInt32 rounds the time to whole seconds, so 125.6 becomes 126. The
                // value goes through the setter, so a positive time is ignored while isGameOver is
                // true.
                total_time = System.Convert.ToInt32(data_dict["total_time"]);
            }
            else {
                total_time = 0;
            }
            //（remote数据里面一定要包含personal_data）
            if (data_dict.ContainsKey("personal_data")) {
                // The existing records are cleared before parsing; if personal_data is not a
                // Dictionary<string, object>, the cast gives null and Count throws after the
                // clear, leaving the dictionary empty.
                Dictionary<string, object> personal_dict = data_dict["personal_data"] as Dictionary<string, object>;
                _statisticsData_dict.Clear();
                UnityEngine.Debug.Log("personal_data_list " + personal_dict.Count);
                foreach (string keyStr in personal_dict.Keys) {
                    string lcUserId = keyStr;
                    // Each entry must satisfy SetData's precondition, or the constructor throws
                    // partway through the rebuild.
                    PersonalStatisticsData personalData = new PersonalStatisticsData(personal_dict[keyStr]);
                    if (_statisticsData_dict.ContainsKey(lcUserId)) {
                        _statisticsData_dict[lcUserId] = personalData;
                        Debug.LogError("数据错误，包含相同id 的数据 " + lcUserId);   
                    }
                    else {
                        _statisticsData_dict.Add(lcUserId, personalData);
                    }
                }
            }
            else {
                // Without personal_data, all records are dropped while the time read above is
                // kept.
                _statisticsData_dict = new Dictionary<string, PersonalStatisticsData>();
                Debug.LogError("数据为空");
            }
        }

        /// <summary>
        /// Resets everything for a new game. isGameOver is cleared first, although the setter would
        /// accept a zero time in either order.
        /// </summary>
        public void ClearData() {
            isGameOver = false;
            total_time = 0;
            _statisticsData_dict = new Dictionary<string, PersonalStatisticsData>();
        }
    }
}
