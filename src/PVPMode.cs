/*
 * Runs one arena match on each client. Start wires the mode up and subscribes it to character
 * deaths, and StartGameMode (called by PVPStageCtrl once the heroes are placed) starts the clock.
 * Update then counts the clock down, while only the master ends the match on time and spawns
 * monsters and treasure through Photon. Deaths arrive through onNotify into HeroBeKiller, which
 * subclasses extend to score on the master and pass on to the others by RPC. The drop methods wrap
 * the system's managers and throw away items named in the mode's filters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Base of the arena modes, one in each match scene; it registers itself as pvpMgr.pvpMode.
    /// It holds the match rules (set by the room's PVP_InitPara_Ctrl), the drops of the match
    /// (the adventure's drops less the names in the mode's filters), the team scores and the match
    /// clock: the match ends when its time runs out or a mode's rule calls GameOver.
    /// </summary>
    public class PVPMode : MonoBehaviour, Observer
    {
        /// <summary>
        /// Random lets armour come from the general drop pool; any other value is handed to
        /// equipMgr.PVPGetRuleArmorByRandom to pick armour of that rule.
        /// </summary>
        public enum EquipmentRulePVP
        {
            Random,
            Light,
            Normal,
            Heavy,
        }

        /// <summary>
        /// Seconds a match lasts.
        /// </summary>
        public float game_time = 180f;

        /// <summary>
        /// Upper bound for drops: equipment is drawn only if its dropConditions.stageLevel is at or
        /// below this level.
        /// </summary>
        public StageLevel curStageLevel = StageLevel.level_1;

        public int initCurHp;
        public int initMinHp = 50;
        public int initMaxHp = 120;
        public bool isEmptyHand;
        public float melee_weapon_speed_add = 2f;
        public float range_weapon_speed_add = 3f;
        public bool isCanBeAttackedOnGround;
        public bool destroyItemAtFlying;
        public bool isCanCreateMonster;
        public bool oneMonsterPerTime;
        /// <summary>
        /// Used once a wave has spawned; the first wave waits firstCreateMonsterTime instead, e.g.
        /// with the defaults at 10 s, then 40 s, then 70 s after the start.
        /// </summary>
        public float create_monster_interval = 30f;
        public float firstCreateMonsterTime = 10f;
        public List<GameObject> monsterList;
        public bool isCanCreateTreasure;
        public bool isCanDeleteItemOnGround = true;
        public List<GameObject> treasureList;
        public float create_treature_interval = 30f;

        protected DDSystem ddSystem;
        protected PVP_PositionDataMgr positionDataMgr;
        protected bool isStartMode;
        protected bool isEndMode;

        protected List<string> potionFilter = new List<string>();
        protected List<string> weaponFilter = new List<string>();
        protected List<string> passivePropsFilter = new List<string>();
        protected List<string> activePropsFilter = new List<string>();

        private EquipmentRulePVP equipment_rule = EquipmentRulePVP.Random;
        /// <summary>
        /// Each team's sum of the deltas given to SetTeamScore; a team with no entry counts as 0.
        /// </summary>
        private Dictionary<Creature.TeamType, int> team_score = new Dictionary<Creature.TeamType, int>();
        private List<string> delay_unlock_weapon_list = new List<string>();
        private float cur_game_time;
        private float monster_timer;
        private float treasure_timer;

        public PVPMode()
        {
        }

        public bool IsInit { get; protected set; }

        public bool IsStartMode
        {
            get { return isStartMode; }
        }

        public bool IsEndMode
        {
            get { return isEndMode; }
        }

        public float CurrentGameTime
        {
            get { return cur_game_time; }
        }

        /// <summary>
        /// Only true after StartGameMode, so a mode that has not started never reads as timed out.
        /// </summary>
        public bool IsOverTime
        {
            get { return isStartMode && cur_game_time <= 0f; }
        }

        protected virtual void Start()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            positionDataMgr = GameObject.FindObjectOfType<PVP_PositionDataMgr>();
            // The mode's parameters and drop filters are reset before it is registered, so readers
            // of pvpMgr.pvpMode see a mode that is already set up.
            InitModePara();
            InitDropSys();
            ddSystem.pvpMgr.pvpMode = this;
            CharacterDeadSub.GetInstance().addObserver(this);
            IsInit = true;
        }

        protected virtual void InitModePara()
        {
            cur_game_time = game_time;
            team_score.Clear();
            isStartMode = false;
            isEndMode = false;
        }

        protected virtual void InitDropSys()
        {
            potionFilter.Clear();
            weaponFilter.Clear();
            passivePropsFilter.Clear();
            activePropsFilter.Clear();
        }

        public virtual void StartGameMode()
        {
            isStartMode = true;
            cur_game_time = game_time;
            monster_timer = firstCreateMonsterTime;
            treasure_timer = create_treature_interval;
        }

        protected virtual void Update()
        {
            if (!isStartMode || isEndMode)
            {
                return;
            }
            // Every client runs its own clock, but only the master clamps it at zero. On the other
            // clients it keeps falling below zero and IsOverTime turns true there.
            cur_game_time -= Time.deltaTime;
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            // Only the master reaches this, so ending on time and spawning happen once for the
            // room.
            if (cur_game_time <= 0f)
            {
                cur_game_time = 0f;
                GameOver();
                return;
            }
            if (isCanCreateMonster && monsterList != null && monsterList.Count > 0)
            {
                monster_timer -= Time.deltaTime;
                if (monster_timer <= 0f)
                {
                    monster_timer = create_monster_interval;
                    // One monster per wave when oneMonsterPerTime is set, else one for each player
                    // (player_num); the count goes to the position manager, which chooses the
                    // points.
                    CreateByPosition(monsterList, oneMonsterPerTime ? 1 : GameSettingMgr.singleton.player_num, PVP_PositionDataMgr.PVPPositionType.Treasure);
                }
            }
            if (isCanCreateTreasure && treasureList != null && treasureList.Count > 0)
            {
                treasure_timer -= Time.deltaTime;
                if (treasure_timer <= 0f)
                {
                    treasure_timer = create_treature_interval;
                    // Treasure always comes one at a time, the first after a full interval.
                    CreateByPosition(treasureList, 1, PVP_PositionDataMgr.PVPPositionType.Treasure);
                }
            }
        }

        private void CreateByPosition(List<GameObject> prefab_list, int num, PVP_PositionDataMgr.PVPPositionType pos_type)
        {
            if (positionDataMgr == null)
            {
                return;
            }
            // A null list means no positions, and nothing spawns. Each returned position gets one
            // spawn.
            List<Vector3> positions = positionDataMgr.GetPositonGeneral(num, pos_type);
            if (positions == null)
            {
                return;
            }
            foreach (Vector3 pos in positions)
            {
                GameObject prefab = prefab_list[Random.Range(0, prefab_list.Count)];
                // Photon instantiates by the prefab's name, so only the name of the chosen prefab
                // is sent to the room.
                GameObject obj = PhotonNetwork.Instantiate(prefab.name, pos, Quaternion.identity, 0);
                if (obj != null && ddSystem.stageCtrl.cur_stage != null)
                {
                    // Keeps the world position while moving the object under the stage's monster
                    // layer.
                    obj.transform.SetParent(ddSystem.stageCtrl.cur_stage.monster_layer, true);
                }
            }
        }

        /// <summary>
        /// The match is over: the game-over screen shows the winner.
        /// </summary>
        protected virtual void GameOver()
        {
            // Guards against a second end, e.g. the timer and a mode's own rule in the same match;
            // once set, Update also stops the clock.
            if (isEndMode)
            {
                return;
            }
            isEndMode = true;
            UI_PVPGameOver gameOverUI = GameObject.FindObjectOfType<UI_PVPGameOver>();
            if (gameOverUI != null)
            {
                gameOverUI.GameOver();
            }
        }

        /// <summary>
        /// A hero died in the match. False when the death does not count (not a hero, or the
        /// match is not running).
        /// </summary>
        protected virtual bool HeroBeKiller(CharacterDeadInfo dead_info)
        {
            if (!isStartMode || isEndMode || dead_info == null || dead_info.theDead == null)
            {
                return false;
            }
            // Subclasses call this first and add their scoring only when it returns true.
            return dead_info.theDead.GetComponent<Hero>() != null;
        }

        public void onNotify(ObEvent obEvent)
        {
            if (obEvent.type == ObEventType.CharacterDead)
            {
                // An event whose obj is not a CharacterDeadInfo becomes null here and is rejected
                // by HeroBeKiller. The returned bool is not used.
                HeroBeKiller(obEvent.obj as CharacterDeadInfo);
            }
        }

        public void ClearSelfFromSub()
        {
            CharacterDeadSub.GetInstance().removeObserver(this);
        }

        protected virtual void OnDestroy()
        {
            ClearSelfFromSub();
            // Cleared only while it still points to this mode, so a mode that another scene has
            // already registered stays in place.
            if (ddSystem != null && ddSystem.pvpMgr != null && ddSystem.pvpMgr.pvpMode == this)
            {
                ddSystem.pvpMgr.pvpMode = null;
            }
        }

        #region score
        /// <summary>
        /// Adds score to the team's total rather than replacing it, e.g. 2 then SetTeamScore(team,
        /// 1) gives 3; PVPKillMode passes the change in kill count.
        /// </summary>
        protected void SetTeamScore(Creature.TeamType team, int score)
        {
            int cur;
            team_score.TryGetValue(team, out cur);
            team_score[team] = cur + score;
        }

        public void RpcPVPSetTeamScore(int team_type, int score)
        {
            // The team arrives as an int over RPC, and the other clients add the same delta the
            // master did.
            SetTeamScore((Creature.TeamType)team_type, score);
        }

        public Creature.TeamType GetWinnerTeam()
        {
            Creature.TeamType winner = Creature.TeamType.Enemy;
            int best = 0;
            foreach (KeyValuePair<Creature.TeamType, int> pair in team_score)
            {
                // Strictly greater, starting from 0: a team needs a positive score to win, and on
                // a tie the team met first in the enumeration keeps the win, e.g. {A:2, B:2} goes
                // to whichever comes first.
                if (pair.Value > best)
                {
                    best = pair.Value;
                    winner = pair.Key;
                }
            }
            return winner;
        }
        #endregion

        #region rules
        public void SetEquipmentRule(EquipmentRulePVP rule)
        {
            equipment_rule = rule;
        }

        /// <summary>
        /// Melee and ranged weapons move their hero faster by their own amount.
        /// </summary>
        public void SetSpeedWithWeaponType(HeroBase hero)
        {
            if (hero.Weapon == null)
            {
                return;
            }
            Equipment.EquipCategory category = hero.Weapon.category;
            // Guns, bows and staffs count as ranged (+3 with the defaults); every other category
            // counts as melee (+2).
            bool isRange = category == Equipment.EquipCategory.GUN || category == Equipment.EquipCategory.Bow || category == Equipment.EquipCategory.STAFF;
            // Adds on every call, so calling it twice for the same weapon doubles the bonus.
            hero.MoveSpeed += isRange ? range_weapon_speed_add : melee_weapon_speed_add;
        }

        /// <summary>
        /// The equipment a hero starts the match with; no weapon when the match is empty-handed.
        /// </summary>
        public Equipment CreateCharacterInitEquipment(Equipment.EquipType type)
        {
            if (type == Equipment.EquipType.WEAPON && isEmptyHand)
            {
                return null;
            }
            // Weapons and Random-rule armour both fall through to the filtered random draw below.
            if (type == Equipment.EquipType.ARMOR && equipment_rule != EquipmentRulePVP.Random)
            {
                return ddSystem.equipMgr.PVPGetRuleArmorByRandom(equipment_rule, curStageLevel);
            }
            return GetEquipmentByConditionRandom(type);
        }

        /// <summary>
        /// Weapons won in the match, unlocked for good when the run ends.
        /// </summary>
        public void AddDelayUnlockWeapon(string weapon_name)
        {
            if (!delay_unlock_weapon_list.Contains(weapon_name))
            {
                delay_unlock_weapon_list.Add(weapon_name);
            }
        }

        /// <summary>
        /// DDSystem forwards RpcPVPShowMortarWarning here; no mode in the game sends it, so
        /// there is no warning art to show: the landing is only logged.
        /// </summary>
        public void RpcPVPShowMortar(Vector3 pos, int delayTime)
        {
            Debug.Log("PVP mortar lands at " + pos + " in " + delayTime + " s");
        }
        #endregion

        #region drops
        /// <summary>
        /// Draws until the item is not in the filter; a filtered draw is destroyed.
        /// </summary>
        private T DrawFiltered<T>(System.Func<T> draw, List<string> filter) where T : Item
        {
            // At most 10 draws. A null draw is returned at once, and ten filtered draws in a row
            // give null.
            for (int i = 0; i < 10; i++)
            {
                T item = draw();
                if (item == null || !filter.Contains(item.itemName))
                {
                    return item;
                }
                DestroyItem(item);
            }
            return null;
        }

        private void DestroyItem(Item item)
        {
            PhotonView view = item.GetComponent<PhotonView>();
            // Items this client owns on the network are destroyed for the whole room. Any other
            // item is destroyed only locally.
            if (view != null && view.isMine)
            {
                PhotonNetwork.Destroy(item.gameObject);
            }
            else
            {
                Destroy(item.gameObject);
            }
        }

        public Potion GetPotionByRandom()
        {
            return DrawFiltered(() => ddSystem.potionMgr.GetAllPotionByRandom(), potionFilter);
        }

        public Equipment GetEquipmentByConditionRandom()
        {
            // Random.Range with ints excludes the top, so this is 0 or 1: weapon or armour with
            // even odds.
            return GetEquipmentByConditionRandom(Random.Range(0, 2) == 0 ? Equipment.EquipType.WEAPON : Equipment.EquipType.ARMOR);
        }

        public Equipment GetEquipmentByConditionRandom(Equipment.EquipType type)
        {
            // weaponFilter is checked by item name for armour as well as weapons.
            return ddSystem.equipMgr.GetEquipmentByFilter(type, e => e.dropConditions.stageLevel <= curStageLevel && !weaponFilter.Contains(e.itemName));
        }

        public List<Props> GetActivePropsByRandom()
        {
            List<Props> list = ddSystem.propsMgr.GetActivePropsByRandom();
            // Walks backwards so that RemoveAt does not skip the entry after a removed one. Null
            // entries are kept.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i] != null && activePropsFilter.Contains(list[i].itemName))
                {
                    DestroyItem(list[i]);
                    list.RemoveAt(i);
                }
            }
            return list;
        }

        public Props GetPassPropsByConditonRandom(Props.PassiveType pass_type)
        {
            return DrawFiltered(() => ddSystem.propsMgr.GetPassPropsByConditonRandom(pass_type), passivePropsFilter);
        }

        public Supply getSupplyColneByRandom()
        {
            return ddSystem.supplyMgr.getSupplyColneByRandom();
        }

        public Coin GetCoinCloneByRandom()
        {
            return ddSystem.coinMgr.getCoinCloneByRandom();
        }
        #endregion
    }
}
