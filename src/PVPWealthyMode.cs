/*
 * Runs a PVP mode with monster creation turned off and initMinHp/initMaxHp set to 30 and 80. In
 * it, god-of-wealthy objects spawn periodically near treasure positions, and a hero's death costs
 * money that drops as coins. Update drives spawning only between the mode's start and end.
 * BornGodOfWealthy runs only on the master client: it counts down a timer and, for each spawn,
 * draws a seed that RpcBornGodOfWealthy uses to pick the object's duration without disturbing the
 * global random sequence. HeroBeKiller ends the match when exactly one hero is alive and otherwise
 * applies the money penalty.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Solvenex
{
    public class PVPWealthyMode : PVPMode
    {
        /// <summary>
        /// RpcBornGodOfWealthy passes this prefab's name to PhotonNetwork.Instantiate, so the
        /// prefab must be loadable by that name. It must also carry a PVP_GodOFWealthyCtrl
        /// component.
        /// </summary>
        public GameObject godOfWealthyPrefab;

        /// <summary>
        /// Seconds left until the next spawn. It starts at 0, so the first master Update after the
        /// mode starts spawns immediately, and it is then reset to a value from 25 to 29.
        /// </summary>
        private float bornGodOfWealthyTimer;

        public PVPWealthyMode() : base()
        {
            
        }

        /// <summary>
        /// These fields are assigned after base.Start, so these are the values in effect when Start
        /// returns.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            isCanCreateMonster = false;
            initMinHp = 30;
            initMaxHp = 80;
        }

        protected override void InitModePara()
        {
            base.InitModePara();
        }

        protected override void InitDropSys()
        {
            base.InitDropSys();

            // The potion and passive lists match the survival mode's. The active list adds Weird
            // Blood, and the weapon list has 23 entries because it omits the seven "of Greed"
            // weapons.
            potionFilter.Add("Blind Potion");
            potionFilter.Add("Potion_of_Life weak");
            potionFilter.Add("Potion of Life");
            potionFilter.Add("Potion of Life Strong");
            potionFilter.Add("Fragile Potion Weak");
            potionFilter.Add("Fragile Potion");
            potionFilter.Add("Fragile Potion Strong");
            potionFilter.Add("Sturdy Potion Weak");
            potionFilter.Add("Sturdy_Potion");
            potionFilter.Add("Sturdy Potion Strong");
            potionFilter.Add("Rum");
            potionFilter.Add("Ferity Potion");
            potionFilter.Add("Strength Potion Weak");
            potionFilter.Add("Strength_Potion");
            potionFilter.Add("Strength Potion Strong");
            potionFilter.Add("Weaken Potion weak");
            potionFilter.Add("Weaken Potion");
            potionFilter.Add("Weaken Potion strong");
            potionFilter.Add("Potion of Soul");
            potionFilter.Add("Hair_dye_Potion");
            potionFilter.Add("Potion of Ice Magic");
            potionFilter.Add("Potion of Impoverishment");
            potionFilter.Add("Potion_of_Impoverishment strong");
            potionFilter.Add("Prosperous Gathering Potion");

            activePropsFilter.Add("LostPendent");
            activePropsFilter.Add("ScareCrowDoll");
            activePropsFilter.Add("Weird Blood");

            passivePropsFilter.Add("Luxury Backpack");
            passivePropsFilter.Add("Discount Card");
            passivePropsFilter.Add("Potion Probe");
            passivePropsFilter.Add("Shield Armlet");
            passivePropsFilter.Add("Source Of Flame");
            passivePropsFilter.Add("Source Of Freezing");
            passivePropsFilter.Add("Source Of Poisoned");
            passivePropsFilter.Add("Thief's Ring");
            passivePropsFilter.Add("Wooden Crown");
            passivePropsFilter.Add("Blood Collection Bottle");
            passivePropsFilter.Add("Dagger of Assassin");
            passivePropsFilter.Add("Dragon Claw");
            passivePropsFilter.Add("Four Leaf Clover");
            passivePropsFilter.Add("Piggy Bank");
            passivePropsFilter.Add("Soul Collection Bottle");
            passivePropsFilter.Add("Chain of Spirit");
            passivePropsFilter.Add("Emergency Kit");
            passivePropsFilter.Add("Magic Scabbard of Electric");
            passivePropsFilter.Add("Magic Scabbard of Fire");
            passivePropsFilter.Add("Magic Scabbard of Ice");
            passivePropsFilter.Add("Magic Scabbard of Poison");
            passivePropsFilter.Add("Proof of the Hero");
            passivePropsFilter.Add("SoulsGem");
            passivePropsFilter.Add("Demonic Pact");

            weaponFilter.Add("Magical Branch");
            weaponFilter.Add("King's Scepter");
            weaponFilter.Add("Prayer");
            weaponFilter.Add("Holy Scepterter");
            weaponFilter.Add("Staff of Gravity");
            weaponFilter.Add("Soul Texture Staff");
            weaponFilter.Add("Green Charger");
            weaponFilter.Add("Soul Texture Spear");
            weaponFilter.Add("Bamboo fintlock");
            weaponFilter.Add("Flintlock of Gravity");
            weaponFilter.Add("Soul Texture Flintlock");
            weaponFilter.Add("Green Killers");
            weaponFilter.Add("Goblin Axes");
            weaponFilter.Add("Soul Texture Stings");
            weaponFilter.Add("Green Shooter");
            weaponFilter.Add("Goblin Bow");
            weaponFilter.Add("Bow of Gravity");
            weaponFilter.Add("Soul Texture Bow");
            weaponFilter.Add("Goblin Rogue Dagger");
            weaponFilter.Add("Bramble Sword");
            weaponFilter.Add("Soul Texture Sword");
            weaponFilter.Add("Soul Reaper");
            weaponFilter.Add("Soul Texture Blade");
        }

        protected override void Update()
        {
            // Both guards return before base.Update is reached, so unlike the survival mode, no
            // base update runs before the mode starts or after it ends.
            if (!isStartMode) return;
            if (isEndMode) return;

            base.Update();

            BornGodOfWealthy();
        }

        public override void StartGameMode()
        {
            base.StartGameMode();
        }

        protected override void GameOver()
        {
            base.GameOver();
        }

        private void BornGodOfWealthy()
        {
            // 仅在服务器端检测
            if (!PhotonNetwork.isMasterClient) return;
            // Subtracting Time.deltaTime makes the countdown track real seconds regardless of
            // frame rate.
            bornGodOfWealthyTimer -= Time.deltaTime;

            if (bornGodOfWealthyTimer > 0) return;

            // The integer overload of Range excludes its upper bound, so the next delay is a whole
            // number from 25 to 29 seconds.
            bornGodOfWealthyTimer = UnityEngine.Random.Range(25, 30);

            // Integer Range excludes player_num, so with 6 players n falls between 2 and 5. The
            // same n sets both how many treasure positions are requested and how many spawns
            // follow.
            int n = UnityEngine.Random.Range(2, GameSettingMgr.singleton.player_num);
            List<Vector3> positions = positionDataMgr.GetPositonGeneral(n, PVP_PositionDataMgr.PVPPositionType.Treasure);
            if (positions == null)
            {
                Debug.LogError("treasure pos is empty");
                return;
            }

            // 给位置一点位置偏移
            for (int i = 0, max = positions.Count; i < max; i++)
            {
                // Vector3 is a struct, so the jitter is applied to a copy and written back. Each
                // position moves by up to one unit on x and y, while z stays unchanged.
                Vector3 p = positions[i];
                p.x += UnityEngine.Random.Range(-1.0f, 1.0f);
                p.y += UnityEngine.Random.Range(-1.0f, 1.0f);
                positions[i] = p;
            }

            // An empty list returns here, before positions[i] is indexed in the spawn loop.
            if (positions.Count == 0)
            {
                return;
            }

            for (int i = 0; i < n; i++)
            {
                // 通过seed进行同步
                int seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
                // The call runs locally on the master. Each seed is drawn before
                // RpcBornGodOfWealthy reseeds the generator, and that method restores the state
                // afterwards, so successive seeds continue the master's ongoing sequence.
                RpcBornGodOfWealthy(positions[i], seed);
            }
        }

        /// <summary>
        /// Spawns one networked god-of-wealthy at pos and sets its duration from seed. The
        /// generator is seeded only for the duration of this call and its prior state is restored
        /// afterwards, so the caller's random sequence continues exactly as if this method had
        /// drawn nothing from it.
        /// </summary>
        public void RpcBornGodOfWealthy(Vector3 pos, int seed)
        {
            // 保存随机状态
            var temp = UnityEngine.Random.state;

            UnityEngine.Random.InitState(seed);
            var godOfWealthy = PhotonNetwork.Instantiate(godOfWealthyPrefab.name, pos, Quaternion.identity, 0);

            // duration
            int duration = UnityEngine.Random.Range(10, 30);
            // The duration is written to the component on the object returned by Instantiate on
            // this client.
            godOfWealthy.GetComponent<PVP_GodOFWealthyCtrl>().duration = duration;

            // 重置随机种子
            UnityEngine.Random.state = temp;
        }

        /// <summary>
        /// Uses the same end-of-match rule as the survival mode: only the master continues, and
        /// when one hero is alive, that hero's team scores 1 and GameOver runs.
        /// </summary>
        protected override bool HeroBeKiller(CharacterDeadInfo dead_info)
        {
            if (!base.HeroBeKiller(dead_info))
            {
                return false;
            }

            if (!PhotonNetwork.isMasterClient)
            {
                return false;
            }


            // This value is the Hero component of dead_info.theDead, the hero that died. Its NetId
            // selects whose bag loses money below.
            Hero killer = dead_info.theDead.GetComponent<Hero>();
            int n = 0;
            foreach (var iterHero in ddSystem.heros)
            {
                if (!iterHero.IsDie)
                {
                    n++;
                }
            }

            if (n == 1)
            {
                foreach (var iterHero in ddSystem.heros)
                {
                    if (!iterHero.IsDie)
                    {
                        SetTeamScore(iterHero.MyTeamType, 1);
                        ddSystem.photonView.RPC("RpcPVPSetTeamScore", PhotonTargets.Others, (int)iterHero.MyTeamType, 1);
                        break;
                    }
                }

                GameOver();
            }
            else
            {
                // This branch runs whenever the alive count is anything other than exactly one.
                var bagSys = ddSystem.bagMgr.GetBagSystem(killer.NetId);
                int curMoney = bagSys.GetMoney();
                // curMoney / 2 is integer division done before FloorToInt, so the result is half
                // the money rounded down. For example, 7 money gives a dropNum of 3 and leaves 4,
                // while 0 or 1 money drops nothing.
                int dropNum = Mathf.FloorToInt(curMoney / 2);
                // Money is deducted first, and GetCoin is then called once per deducted unit at
                // the dead hero's local position. The bag therefore loses exactly as many units as
                // coins are requested.
                bagSys.AddMoneyOnServer(-dropNum, true);
                for (int i = 0; i < dropNum; i++)
                {
                    Coin tempCoin = ddSystem.itemDropSys.coin_dropSys.GetCoin(dead_info.theDead.localPosition);
                }
            }

            return true;
        }
    }
}
