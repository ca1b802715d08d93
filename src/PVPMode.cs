using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// Base of the arena modes (a component of the match scene). When it starts it becomes
    /// PVPMgr.pvpMode; PVP_InitPara_Ctrl then copies the room's rules into its public fields.
    /// StartGameMode starts the match clock and the death rule (HeroBeKiller, on every hero's
    /// death); GameOver ends the match and shows the result. Drops in the arena come from here
    /// instead of the adventure's managers: the same tables without the names a mode lists in its
    /// filters, and equipment of the mode's level (curStageLevel).
    /// </summary>
    public class PVPMode : MonoBehaviour, Observer
    {
        /// <summary>
        /// The armour class every hero is given (PVP_InitPara_Ctrl.armor_rule).
        /// </summary>
        public enum EquipmentRulePVP
        {
            Light,
            Normal,
            Heavy,
        }

        // Rules of the room (PVP_InitPara_Ctrl.InitPara).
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
        public float create_monster_interval = 30f;
        public float firstCreateMonsterTime = 10f;
        public bool isCanCreateTreasure;
        public bool isCanDeleteItemOnGround = true;
        public List<GameObject> treasureList;
        public float create_treature_interval = 30f;

        /// <summary>
        /// The level whose equipment the arena hands out and drops.
        /// </summary>
        public StageLevel curStageLevel = StageLevel.level_3;

        /// <summary>
        /// Length of a match in seconds; after it the match is in over time.
        /// </summary>
        public float game_time = 180f;

        // Names the arena never drops, filled by each mode's InitDropSys.
        protected List<string> potionFilter = new List<string>();
        protected List<string> activePropsFilter = new List<string>();
        protected List<string> passivePropsFilter = new List<string>();
        protected List<string> weaponFilter = new List<string>();

        protected DDSystem ddSystem;
        protected PVP_PositionDataMgr positionDataMgr;
        protected bool isStartMode;
        protected bool isEndMode;

        private EquipmentRulePVP armor_rule = EquipmentRulePVP.Normal;
        private float current_game_time;
        private float create_treasure_timer;
        private readonly Dictionary<Creature.TeamType, int> team_score = new Dictionary<Creature.TeamType, int>();
        private readonly List<string> delay_unlock_weapons = new List<string>();

        public PVPMode()
        {
        }

        public bool IsInit { get; private set; }

        public bool IsEndMode
        {
            get { return isEndMode; }
        }

        public bool IsOverTime
        {
            get { return isStartMode && current_game_time <= 0; }
        }

        /// <summary>
        /// Seconds left in the match, 0 in over time.
        /// </summary>
        public float CurrentGameTime
        {
            get { return current_game_time > 0 ? current_game_time : 0; }
        }

        protected virtual void Start()
        {
            ddSystem = DDSystem.Instance;
            ddSystem.pvpMgr.pvpMode = this;
            positionDataMgr = GetComponent<PVP_PositionDataMgr>();
            if (positionDataMgr == null)
            {
                positionDataMgr = gameObject.AddComponent<PVP_PositionDataMgr>();
            }
            InitModePara();
            InitDropSys();
            IsInit = true;
        }

        protected virtual void OnDestroy()
        {
            CharacterDeadSub.GetInstance().removeObserver(this);
        }

        protected virtual void InitModePara()
        {
            current_game_time = game_time;
            isStartMode = false;
            isEndMode = false;
            team_score.Clear();
        }

        protected virtual void InitDropSys()
        {
            potionFilter.Clear();
            activePropsFilter.Clear();
            passivePropsFilter.Clear();
            weaponFilter.Clear();
        }

        protected virtual void Update()
        {
            if (!isStartMode || isEndMode)
            {
                return;
            }
            current_game_time -= Time.deltaTime;
            CreateTreasure();
        }

        /// <summary>
        /// Starts the match: the clock runs, the equipment tables are those of the mode's level
        /// without its filtered weapons, and every hero's death goes to HeroBeKiller.
        /// </summary>
        public virtual void StartGameMode()
        {
            ddSystem.equipMgr.PVPChangeDropEquipmentList(Equipment.EquipType.WEAPON, curStageLevel, weaponFilter);
            ddSystem.equipMgr.PVPChangeDropEquipmentList(Equipment.EquipType.ARMOR, curStageLevel, new List<string>());
            current_game_time = game_time;
            create_treasure_timer = create_treature_interval;
            isStartMode = true;
            isEndMode = false;
            CharacterDeadSub.GetInstance().addObserver(this);
        }

        /// <summary>
        /// Ends the match once, unlocks the weapons handed out before they were unlocked, and
        /// shows the result screen.
        /// </summary>
        protected virtual void GameOver()
        {
            if (isEndMode)
            {
                return;
            }
            isEndMode = true;
            CharacterDeadSub.GetInstance().removeObserver(this);
            if (delay_unlock_weapons.Count > 0)
            {
                ddSystem.RpcUnlockWeapons(string.Join("|", delay_unlock_weapons));
                delay_unlock_weapons.Clear();
            }
            GameObject over_menu = GameObject.Find("UI_Root/Menu_Canvas/PVPGameOverMenu");
            if (over_menu != null)
            {
                over_menu.GetComponent<UI_PVPGameOver>().GameOver();
            }
        }

        public void onNotify(ObEvent obEvent)
        {
            if (obEvent.type == ObEventType.CharacterDead)
            {
                HeroBeKiller((CharacterDeadInfo)obEvent.obj);
            }
        }

        /// <summary>
        /// True when the death counts for the match: a hero died while the match runs. The modes
        /// add their scoring after this.
        /// </summary>
        protected virtual bool HeroBeKiller(CharacterDeadInfo dead_info)
        {
            if (!isStartMode || isEndMode)
            {
                return false;
            }
            if (dead_info == null || dead_info.theDead == null)
            {
                return false;
            }
            return dead_info.theDead.GetComponent<Hero>() != null;
        }

        #region score

        public void SetTeamScore(Creature.TeamType team_type, int score)
        {
            int old_score;
            team_score.TryGetValue(team_type, out old_score);
            team_score[team_type] = old_score + score;
        }

        /// <summary>
        /// The master's score for a team, sent to the other clients (DDSystem.RpcPVPSetTeamScore).
        /// </summary>
        public void RpcPVPSetTeamScore(int team_type, int score)
        {
            SetTeamScore((Creature.TeamType)team_type, score);
        }

        /// <summary>
        /// The team with the highest score; Enemy when nobody scored.
        /// </summary>
        public Creature.TeamType GetWinnerTeam()
        {
            Creature.TeamType winner = Creature.TeamType.Enemy;
            int best = 0;
            foreach (var pair in team_score)
            {
                if (pair.Value > best)
                {
                    best = pair.Value;
                    winner = pair.Key;
                }
            }
            return winner;
        }

        #endregion

        /// <summary>
        /// A mortar's warning at pos, delayTime seconds before it lands. The warning is only art,
        /// which is not here.
        /// </summary>
        public void RpcPVPShowMortar(Vector3 pos, int delayTime)
        {
        }

        #region equipment

        public void SetEquipmentRule(EquipmentRulePVP rule)
        {
            armor_rule = rule;
        }

        /// <summary>
        /// A (re)born hero's equipment: a random weapon of the mode's level, none in empty-hand
        /// rooms, and an armour of the room's class.
        /// </summary>
        public Equipment CreateCharacterInitEquipment(Equipment.EquipType type)
        {
            if (type == Equipment.EquipType.WEAPON)
            {
                if (isEmptyHand)
                {
                    return null;
                }
                return ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.WEAPON, ConditionLevel.PVPLevel);
            }
            return ddSystem.equipMgr.PVPGetRuleArmorByRandom(armor_rule, curStageLevel);
        }

        /// <summary>
        /// The arena is faster than the adventure: melee weapons add melee_weapon_speed_add to the
        /// hero's speed, guns and bows range_weapon_speed_add.
        /// </summary>
        public void SetSpeedWithWeaponType(HeroBase hero)
        {
            if (hero.CheckWeaponCategory(Equipment.EquipCategory.GUN) || hero.CheckWeaponCategory(Equipment.EquipCategory.Bow))
            {
                hero.MoveSpeed += range_weapon_speed_add;
            }
            else
            {
                hero.MoveSpeed += melee_weapon_speed_add;
            }
        }

        /// <summary>
        /// A weapon the arena hands out before the player has unlocked it; it is unlocked when the
        /// match ends.
        /// </summary>
        public void AddDelayUnlockWeapon(string weapon_name)
        {
            if (!delay_unlock_weapons.Contains(weapon_name))
            {
                delay_unlock_weapons.Add(weapon_name);
            }
        }

        public Equipment GetEquipmentByConditionRandom()
        {
            return ddSystem.equipMgr.GetEquipmentByConditionRandom(ConditionLevel.PVPLevel);
        }

        public Equipment GetEquipmentByConditionRandom(Equipment.EquipType type)
        {
            return ddSystem.equipMgr.GetEquipmentByConditionRandom(type, ConditionLevel.PVPLevel);
        }

        #endregion

        #region drops

        public Supply getSupplyColneByRandom()
        {
            return ddSystem.supplyMgr.getSupplyColneByRandom();
        }

        public Coin GetCoinCloneByRandom()
        {
            return ddSystem.coinMgr.getCoinCloneByRandomProb();
        }

        public Potion GetPotionByRandom()
        {
            List<PotionInfo> list = new List<PotionInfo>();
            foreach (PotionInfo info in ddSystem.potionMgr.potion_prefab_list)
            {
                if (!potionFilter.Contains(info.itemName))
                {
                    list.Add(info);
                }
            }
            if (list.Count == 0)
            {
                return null;
            }
            return ddSystem.potionMgr.GetPotionCloneByType(list[Random.Range(0, list.Count)].type);
        }

        public Props GetPassPropsByConditonRandom(Props.PassiveType pass_type)
        {
            List<PropsInfo> source;
            if (pass_type == Props.PassiveType.Elf)
            {
                source = ddSystem.propsMgr.passive_elf_list;
            }
            else if (pass_type == Props.PassiveType.Treasure)
            {
                source = ddSystem.propsMgr.passive_treasure_list;
            }
            else
            {
                source = ddSystem.propsMgr.passive_common_list;
            }
            List<string> names = new List<string>();
            foreach (PropsInfo info in source)
            {
                if (!passivePropsFilter.Contains(info.itemName))
                {
                    names.Add(info.itemName);
                }
            }
            if (names.Count == 0)
            {
                return null;
            }
            return ddSystem.propsMgr.GetPassPropsByName(pass_type, names[Random.Range(0, names.Count)]);
        }

        public List<Props> GetActivePropsByRandom()
        {
            List<string> names = new List<string>();
            foreach (PropsInfo info in ddSystem.propsMgr.active_props_list)
            {
                if (!activePropsFilter.Contains(info.itemName))
                {
                    names.Add(info.itemName);
                }
            }
            if (names.Count == 0)
            {
                return new List<Props>();
            }
            return ddSystem.propsMgr.GetActivePropsByName(names[Random.Range(0, names.Count)]);
        }

        /// <summary>
        /// In rooms that allow it, the master spawns one of the room's treasures at a treasure
        /// point every create_treature_interval seconds.
        /// </summary>
        private void CreateTreasure()
        {
            if (!isCanCreateTreasure || treasureList == null || treasureList.Count == 0)
            {
                return;
            }
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            create_treasure_timer -= Time.deltaTime;
            if (create_treasure_timer > 0)
            {
                return;
            }
            create_treasure_timer = create_treature_interval;
            List<Vector3> positions = positionDataMgr.GetPositonGeneral(1, PVP_PositionDataMgr.PVPPositionType.Treasure);
            if (positions == null || positions.Count == 0)
            {
                return;
            }
            GameObject treasure = treasureList[Random.Range(0, treasureList.Count)];
            PhotonNetwork.Instantiate(treasure.name, positions[0], Quaternion.identity, 0);
        }

        #endregion
    }
}
