using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Solvenex
{
    /// <summary>
    /// The daily challenge: each day has its own one to three tasks (rules that change the run),
    /// chosen from the date. The challenge NPC offers them; once agreed (IsAgree) they are in force
    /// from the challenge stage on (IsDailyTask) until the run ends. CheckDailyTask answers whether
    /// a task is in force now.
    /// </summary>
    public class DailyTaskMgr : MonoBehaviour
    {
        public enum DailyTaskType
        {
            SuperBomber,
            IamVampair,
            Sacrifice,
            ElfsKing,
            Vegetarian,
            PriceFluctuation,
            KnivesParty,
            FamilyEquipment,
            DinosaurMaster,
            BloodthirstyCurse,
            WeaponMaster,
            Thunderstorm,
            Rockfalll,
            Predator,
            Foison,
            ChestKill,
            MPSurplus,
            KindMerchant,
            FamilyTreasure,
            DoubleAttack,
        }

        [Serializable]
        public class DailyTaskInfo
        {
            public Sprite icon;
            public DictionaryOfGameLanguageAndString intro;
        }

        /// <summary>
        /// The equipment kinds of the FamilyEquipment task.
        /// </summary>
        public static class EquipType
        {
            public const Equipment.EquipType Weapon = Equipment.EquipType.WEAPON;
        }

        public static DailyTaskMgr Instance { get; protected set; }

        /// <summary>
        /// One entry a DailyTaskType, in its order.
        /// </summary>
        public List<DailyTaskInfo> dailyTaskInfoList;

        public int max_task_num = 3;

        /// <summary>
        /// FamilyEquipment: the kind of equipment the heroes keep, and whether one more of it has
        /// been picked up.
        /// </summary>
        [NonSerialized]
        public Equipment.EquipType equip_type;

        public bool isEquip { get; set; }

        public bool IsAgree { get; private set; }

        public bool IsDailyTask { get; private set; }

        private List<int> task_list = new List<int>();

        /// <summary>
        /// Tasks held in force by SetDailyTask whatever the challenge, e.g. while a saved egg is
        /// restored.
        /// </summary>
        private List<DailyTaskType> set_task_list = new List<DailyTaskType>();

        void Awake()
        {
            Instance = this;
            if (dailyTaskInfoList == null || dailyTaskInfoList.Count == 0)
            {
                LoadTaskInfo();
            }
            DateTime today = DateTime.Now;
            ChooseTasks(new System.Random(today.Year * 10000 + today.Month * 100 + today.Day));
        }

        private void LoadTaskInfo()
        {
            dailyTaskInfoList = new List<DailyTaskInfo>();
            TextAsset asset = Resources.Load<TextAsset>("DailyTask");
            JObject intros = asset != null ? JObject.Parse(asset.text) : new JObject();
            foreach (DailyTaskType task in Enum.GetValues(typeof(DailyTaskType)))
            {
                DailyTaskInfo info = new DailyTaskInfo();
                info.icon = Resources.Load<Sprite>("UI/DailyTask/" + task);
                info.intro = new DictionaryOfGameLanguageAndString();
                string text = (string)intros[task.ToString()] ?? task.ToString();
                foreach (GameLanguage lang in Enum.GetValues(typeof(GameLanguage)))
                {
                    info.intro.Add(lang, text);
                }
                dailyTaskInfoList.Add(info);
            }
        }

        /// <summary>
        /// Its own random source, so the game's synced random sequence is left alone.
        /// </summary>
        private void ChooseTasks(System.Random random)
        {
            task_list.Clear();
            int task_count = Enum.GetValues(typeof(DailyTaskType)).Length;
            int num = random.Next(1, max_task_num + 1);
            while (task_list.Count < num)
            {
                int task = random.Next(0, task_count);
                if (!task_list.Contains(task))
                {
                    task_list.Add(task);
                }
            }
            equip_type = random.Next(0, 2) == 0 ? Equipment.EquipType.WEAPON : Equipment.EquipType.ARMOR;
        }

        /// <summary>
        /// Today's tasks, as indices into dailyTaskInfoList.
        /// </summary>
        public List<int> GetLocalTaskList()
        {
            return new List<int>(task_list);
        }

        public bool CheckDailyTask(DailyTaskType task)
        {
            if (set_task_list.Contains(task))
            {
                return true;
            }
            return IsDailyTask && task_list.Contains((int)task);
        }

        public void SetDailyTask(DailyTaskType task, bool isOn)
        {
            if (isOn)
            {
                if (!set_task_list.Contains(task))
                {
                    set_task_list.Add(task);
                }
            }
            else
            {
                set_task_list.Remove(task);
            }
        }

        /// <summary>
        /// The challenge NPC's first button: agree, or, once agreed, disagree (its text turns to
        /// the disagree string then).
        /// </summary>
        public void AgreeDailyTask()
        {
            IsAgree = !IsAgree;
        }

        /// <summary>
        /// The challenge stage has begun: the agreed tasks come into force.
        /// </summary>
        public void StartDailyTask()
        {
            if (!IsAgree)
            {
                return;
            }
            IsDailyTask = true;
            isEquip = false;
            StartHeroTask();
            StartDisaster();
        }

        public void StopDailyTask()
        {
            DDSystem ddSystem = DDSystem.Instance;
            if (IsDailyTask && ddSystem != null && ddSystem.heros != null)
            {
                foreach (Hero hero in ddSystem.heros)
                {
                    if (hero != null)
                    {
                        hero.StopDailyTask();
                    }
                }
            }
            IsAgree = false;
            IsDailyTask = false;
            isEquip = false;
            set_task_list.Clear();
        }

        /// <summary>
        /// A new set of tasks (test key).
        /// </summary>
        public void NewDailyTask()
        {
            ChooseTasks(new System.Random());
        }

        /// <summary>
        /// A saved run was in a challenge: it is agreed again.
        /// </summary>
        public void ProfileInit()
        {
            IsAgree = true;
        }

        /// <summary>
        /// The heroes of a saved challenge run are rebuilt: their tasks start again.
        /// </summary>
        public void ProfileResetHero()
        {
            IsAgree = true;
            IsDailyTask = true;
            StartHeroTask();
        }

        public void ProfileStart()
        {
            IsAgree = true;
            IsDailyTask = true;
            StartDisaster();
        }

        private void StartHeroTask()
        {
            DDSystem ddSystem = DDSystem.Instance;
            if (ddSystem == null || ddSystem.heros == null)
            {
                return;
            }
            foreach (Hero hero in ddSystem.heros)
            {
                if (hero == null)
                {
                    continue;
                }
                if (CheckDailyTask(DailyTaskType.IamVampair))
                {
                    hero.IncurableDisease();
                }
                if (CheckDailyTask(DailyTaskType.MPSurplus))
                {
                    hero.MPSurplus();
                }
            }
        }

        /// <summary>
        /// Thunderstorm and rockfall come from one networked disaster object, made by the master.
        /// </summary>
        private void StartDisaster()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            if (CheckDailyTask(DailyTaskType.Thunderstorm) || CheckDailyTask(DailyTaskType.Rockfalll))
            {
                if (GameObject.FindObjectOfType<DisasterDailyCtrl>() == null)
                {
                    PhotonNetwork.Instantiate("DisasterDailyCtrl", Vector3.zero, Quaternion.identity, 0);
                }
            }
        }
    }
}
