/*
 * Runs a pay-to-play slot machine whose spins are shared over Photon. Interaction charges the
 * player; Use then rolls whether there is a prize and of which kind, fills item_list, and
 * broadcasts three reel targets. On every client, three RollingBar reels spin and each reports
 * back through RollingEnd. After the third report, the machine either opens its mouth or returns
 * to idle. When it opens, the master client's DropItem and UpdateDropItem throw the prepared items
 * out one by one, or strike the player instead. isRollling and the start-up timer block new spins
 * until CanRoll clears them after its delays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

namespace Solvenex
{
    public class OneArmBandit : SceneItem
    {
        /// <summary>
        /// 返还金钱倍率
        /// 每次返还都从这个表里随机取一个倍率用于计算
        /// </summary>
        public List<float> money_reback_rate = null;

        // 和概率相关的参数
        public int had_award_prob = 70;                // 根据这个概率判断是否吐东西
        /// <summary>
        /// Prize-kind weights. Money, potion, armor, weapon, punish, active props, item, cthulhu
        /// and supply form cumulative bands in that order. The two passive weights are used only
        /// inside the item band.
        /// </summary>
        public int drop_act_props_prob = 20;           // 掉落主动道具
        public int drop_money_prob = 50;               // 掉落金币
        public int drop_potion_prob = 30;              // 掉落药水
        public int drop_weapon_prob = 20;              // 掉落武器
        public int drop_armor_prob = 20;               // 掉落装备
        public int drop_punish_prob = 20;             // 掉落惩罚
        public int drop_item_prob = 20;                // 掉落普通道具
        public int drop_supply_prob = 20;              // 掉落消耗品
        public int drop_cthulhu_prob = 5;              // 掉落诡法之杖
        public int drop_passive_common_prob = 25;      // 掉落被动道具
        public int drop_passive_treature_prob = 20;    // 掉落被动宝物

        /// <summary>
        /// Positive while the start-up coroutine counts down from 2 s; -1 until the first spin.
        /// </summary>
        float rollingStartProcess_timer = -1f;      // 启动过程的时间
        private int basePrice = 4;     // 每次花费的金钱
        /// <summary>
        /// Prizes prepared by Use and emptied one at a time by UpdateDropItem.
        /// </summary>
        private List<Item> item_list = null;
        private float dropTimer;
        private bool isDropItem;
        private bool isHadPunish;
        private Solvenex.OneArmBandit.AwardType awardType;
        private bool isHadAward;
        public List<RollingBar> rollingBarList;
        /// <summary>
        /// Count of reels that have stopped in the current spin; 3 means all have stopped.
        /// </summary>
        private int rollindEndNum;
        /// <summary>
        /// Set when a spin starts and cleared by CanRollRelay. Interaction ignores calls while it
        /// is set.
        /// </summary>
        private bool isRollling;
        private Animator animator;

        /// <summary>
        /// 吐出道具类型
        /// </summary>
        public enum AwardType
        {
            /// <summary>
            /// 金币
            /// </summary>
            Money,
            /// <summary>
            /// 主动道具
            /// </summary>
            ActProps,
            /// <summary>
            /// 普通道具
            /// </summary>
            Item,
            /// <summary>
            /// 武器
            /// </summary>
            Weapon,
            /// <summary>
            /// 装备
            /// </summary>
            Armor,
            /// <summary>
            /// 药水
            /// </summary>
            Potion,
            /// <summary>
            /// 惩罚
            /// </summary>
            Punish,
            /// <summary>
            /// 诡法
            /// </summary>
            Cthulhu,
            /// <summary>
            /// 消耗品
            /// </summary>
            Supply,
            /// <summary>
            /// 无
            /// </summary>
            None,
        }

        protected override void Start()
        {
            base.Start();
            item_list = new List<Item>();
            animator = GetComponent<Animator>();
        }

        protected override void Update()
        {
            base.Update();

            if (isDropItem)
            {
                UpdateDropItem();
            }
        }

        /// <summary>
        /// 返回这个物件的简介
        /// </summary>
        /// <returns></returns>
        public override String GetItemIntro(string player_name)
        {
            // Fills the localized intro template, chosen by the language index, with the current
            // price.
            return String.Format(itemIntro[(int)GameSettingMgr.singleton.language], GetPrice());
        }

        public override void Interaction(int playerId)
        {
            // 摇奖过程中，什么也不能做
            if (isRollling)
            {
                return;
            }

            // 启动过程中，什么也不能做
            if(rollingStartProcess_timer > 0f)
            {
                return;
            }

            // Looks the player up by photon view id, so playerId must name a view that carries a
            // Hero.
            PhotonView view = PhotonView.Find(playerId);
            Hero player = view.GetComponent<Hero>();
            string player_name = player.transform.name;
            BagSystem bag = ddSystem.bagMgr.GetBagSystem(playerId);
            int haveMoney = bag.GetMoney();
            int priceMoney = GetPrice();
            // Affordability is checked against the full price, even when the gold tooth later
            // makes the spin free.
            if (haveMoney >= priceMoney)
            {
                // 标记一下
                isRollling = true;

                // 如果有玩家持有金牙，那他第一次使用这个机器的时候，就可以不扣钱哦
                if (player.gold_tooth != null)
                {
                    // A free spin needs current HP above a tenth of max HP, truncated. For
                    // example, max HP 55 gives a threshold of 5. CanFreeToGet_Bandit must also
                    // return true.
                    int left_blood = (int)(player.propertiesInspector.maxHp * 0.1f);
                    if (player.propertiesInspector.CurrentHp > left_blood && player.gold_tooth.CanFreeToGet_Bandit())
                    {
                        priceMoney = 0;
                        player.gold_tooth.TakeEffects();
                    }
                }
                // Charges by sending a negative amount to the player's owner; a free spin sends 0.
                player.photonView.RPC("RpcAddMoney", player.photonView.owner, new object[] { -priceMoney, true });
                base.Interaction(playerId);
                // Use picks the prize and broadcasts the reels before the start-up timer begins.
                Use(playerId);

                // 操作的时候，播放这个声音，尽量少吃内存吧
                RpcSendAudioEvent("RpcAudioActive");

                // The 2 second timer keeps blocking Interaction even after isRollling is cleared.
                // The coroutine also sets isRollling back to true every frame while it counts
                // down and the reels have not all stopped.
                base.StartCoroutine(RollingStartProcess());

                // 成功花钱的时候
                StatisticsData.Instance.GetStatisticsPersonalData(player.UserUniqueID).gamble_num += 1;
            }
            else
            {
                player.NotEnoughMoneyTalk();
            }
        }

        // 启动过程
        IEnumerator RollingStartProcess()
        {
            // Counts down by frame time after each end of frame, about 2 s in total.
            rollingStartProcess_timer = 2f;

            while (rollingStartProcess_timer > 0f)
            {
                yield return new WaitForEndOfFrame();

                rollingStartProcess_timer -= Time.deltaTime;
                if (rollindEndNum < 3) isRollling = true;
            }

            if (rollindEndNum < 3) isRollling = true;
        }

        /// <summary>
        /// 觉得是否吐出道具
        /// </summary>
        private void Use(int playerId)
        {
            // Resets per-spin state before rolling. playerId is kept for the punishment and the
            // achievement check in RollingEnd.
            item_list.Clear();
            this.playerId = playerId;
            isHadAward = true;
            isHadPunish = false;
            rollindEndNum = 0;
            awardType = AwardType.None;

            // 首先觉得是否吐出道具
            int haveAward = UnityEngine.Random.Range(0, 100);
            if (haveAward > had_award_prob)
            {
                isHadAward = false;
                RollingOnServer(AwardType.None);
                return;
            }

            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.IamVampair))
            {
                Debug.LogWarning("DailyTaskType.IamVampair  don't drop Supply");
                // Zeroing writes to the field, so the weight stays 0 for later spins of this
                // machine.
                drop_supply_prob = 0;
            }

            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.WeaponMaster) || DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.SuperBomber))
            {
                Debug.LogWarning("DailyTaskType.WeaponMaster  don't drop Weapon");
                drop_weapon_prob = 0;
            }
            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.FamilyEquipment))
            {
                if (DailyTaskMgr.Instance.equip_type == DailyTaskMgr.EquipType.Weapon)
                {
                    Debug.LogWarning("DailyTaskType.FamilyEquipment don't drop Weapon");
                    drop_weapon_prob = 0;
                }
                else
                {
                    Debug.LogWarning("DailyTaskType.FamilyEquipment don't drop Armor");
                    drop_armor_prob = 0;
                }
            }




            // 吐出什么道具
            int drop_sum = (
                drop_money_prob+
                drop_potion_prob+
                drop_armor_prob+
                drop_weapon_prob+
                drop_punish_prob+
                drop_act_props_prob+
                drop_item_prob+
                drop_cthulhu_prob+
                drop_supply_prob
                );
            // With the default weights the sum is 205: 0-49 money, 50-79 potion, 80-99 armor,
            // 100-119 weapon, 120-139 punish, 140-159 active props, 160-179 item, 180-184 cthulhu,
            // 185-204 supply. A roll of 182 gives cthulhu. If every weight were 0, the roll of 0
            // would fail every band and fall to supply.
            int dropType = UnityEngine.Random.Range(0, drop_sum);
            if (dropType < drop_money_prob)
            {
                awardType = AwardType.Money;
                int rate_index = UnityEngine.Random.Range(0, money_reback_rate.Count);
                // Price 10 with rate 1.5 gives ceil(15) = 15 coins, and a rate of 0.25 gives
                // ceil(2.5) = 3. Each coin is a separate clone, thrown out one at a time.
                int drop_money_amount = UnityEngine.Mathf.CeilToInt((float)GetPrice() * money_reback_rate[rate_index]);
                for (int i = 0; i < drop_money_amount; i++)
                {
                    Item coin = ddSystem.coinMgr.getCoinCloneByType(Coin.CoinType.COIN);
                    item_list.Add(coin);
                }
            }
            else if (dropType < drop_money_prob+drop_potion_prob)
            {
                awardType = AwardType.Potion;
                Item potion = ddSystem.potionMgr.GetAllPotionByRandom();
                item_list.Add(potion);
            }
            else if (dropType < drop_money_prob + drop_potion_prob + drop_armor_prob)
            {
                awardType = AwardType.Armor;
                Item equipment = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.ARMOR, appear_condition);
                item_list.Add(equipment);
            }
            else if (dropType < drop_money_prob + drop_potion_prob + drop_armor_prob + drop_weapon_prob)
            {
                awardType = AwardType.Weapon;
                Item weapon = ddSystem.equipMgr.GetEquipmentByConditionRandom(Equipment.EquipType.WEAPON, appear_condition);
                item_list.Add(weapon);
            }
            else if (dropType < drop_money_prob + drop_potion_prob + drop_armor_prob + drop_weapon_prob+drop_punish_prob)
            {
                awardType = AwardType.Punish;
                // A punishment adds nothing to item_list; UpdateDropItem checks isHadPunish before
                // looking at items.
                isHadPunish = true;
            }
            else if (dropType < drop_money_prob + drop_potion_prob + drop_armor_prob + drop_weapon_prob + drop_punish_prob + drop_act_props_prob)
            {
                awardType = AwardType.ActProps;
                // Every active prop in the returned list becomes its own prize.
                List<Props> actprops = ddSystem.propsMgr.GetActivePropsByRandom();
                for (int i = 0; i < actprops.Count; i++)
                {
                    item_list.Add(actprops[i]);
                }
            }
            else if (dropType < drop_money_prob + drop_potion_prob + drop_armor_prob + drop_weapon_prob + drop_punish_prob + drop_act_props_prob+drop_item_prob)
            {
                if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.DinosaurMaster) || DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.ElfsKing))
                {
                    Debug.LogWarning("DailyTaskType.DinosaurMaster , DailyTaskType.ElfsKing  don't drop Treasure Props");
                    // This zero also persists, and it only affects the nested choice between
                    // common and treasure.
                    drop_passive_treature_prob = 0;
                }


                // 现在道具图鉴改变了，怪物身上的道具 有概率掉落common的，也有可能是treasure的……
                int drop_sum_tmp = drop_passive_common_prob + drop_passive_treature_prob;

                // With the defaults 25 and 20, rolls 0..24 give a common passive and 25..44 give a
                // treasure passive. If both weights are 0, the roll is 0 and the treasure branch
                // runs.
                int dropType_tmp = UnityEngine.Random.Range(0, drop_sum_tmp);
                if (dropType_tmp < drop_passive_common_prob)
                {
                    Item props = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Common, appear_condition);
                    item_list.Add(props);
                }
                else
                {
                    Item props = ddSystem.propsMgr.GetPassPropsByConditonRandom(Props.PassiveType.Treasure, appear_condition);
                    item_list.Add(props);
                }

                awardType = AwardType.Item;
            }
            else if (dropType < drop_money_prob + drop_potion_prob + drop_armor_prob + drop_weapon_prob + drop_punish_prob + drop_act_props_prob + drop_item_prob+drop_cthulhu_prob)
            {
                awardType = AwardType.Cthulhu;
                Item cthulhu = ddSystem.equipMgr.GetCthulhuWeaponByRandom();
                item_list.Add(cthulhu);
            }
            else
            {
                awardType = AwardType.Supply;
                Item supply = ddSystem.supplyMgr.getSupplyColneByRandom();
                item_list.Add(supply);
            }

            RollingOnServer(awardType);
        }

        /// <summary>
        /// 在服务器上摇奖
        /// </summary>
        private void RollingOnServer(AwardType award_type)
        {
            // Each prize kind sends its own enum value to all three reels, so the reel sprites
            // must follow AwardType order. None picks targets from 0..8 and bumps the second one
            // if it equals the first, so the three never all match: rolls 8 and 8 become 8 and 0.
            switch (award_type)
            {
                case AwardType.None:
                    int rollingNum = 9;
                    int rolling1 = UnityEngine.Random.Range(0, rollingNum);
                    int rolling2 = UnityEngine.Random.Range(0, rollingNum);
                    if (rolling1 == rolling2)
                    {
                        rolling2 = (rolling1 + 1) % rollingNum;
                    }
                    int rolling3 = UnityEngine.Random.Range(0, rollingNum);
                    RollingCallEvent(rolling1, rolling2, rolling3);
                    break;
                case AwardType.Money:
                case AwardType.ActProps:
                case AwardType.Item:
                case AwardType.Weapon:
                case AwardType.Armor:
                case AwardType.Potion:
                case AwardType.Punish:
                case AwardType.Cthulhu:
                case AwardType.Supply:
                    RollingCallEvent((int)award_type, (int)award_type, (int)award_type);
                    break;
            }
        }


        private void RollingCallEvent(int rolling_1,int rolling_2,int rolling_3)
        {
            // Packs the three targets as "a_b_c" so they travel as one string argument. RpcRolling
            // splits on '_' and parses each part back to an int.
            string rolling_key = rolling_1.ToString() + '_' + rolling_2.ToString() + '_' + rolling_3.ToString();
            photonView.RPC("RpcRolling", PhotonTargets.All, new object[] { rolling_key });
        }


        [PunRPC]
        protected void RpcRolling(string rolling_str)
        {
            string[] rolling_strs = rolling_str.Split('_');
            // Resets the stop count on every client before the reels restart, since each reel
            // calls RollingEnd when it stops.
            rollindEndNum = 0;
            rollingBarList[0].Roll(Int32.Parse(rolling_strs[0]));
            rollingBarList[1].Roll(Int32.Parse(rolling_strs[1]));
            rollingBarList[2].Roll(Int32.Parse(rolling_strs[2]));

            animator.Play("rolling");

            MonsterData mds = GetComponent<MonsterData>();
            // Each spin also registers this machine's manual entry through AddKilledMonster, using
            // its MonsterData component.
            ddSystem.manualDataMgr.AddKilledMonster(mds.Manual_Name);
        }

        [DoNotRenameAttribute]
        private void DropItem()
        {
            // Only the master drives the drop. The isDropItem check keeps a second call from
            // restarting a drop that is in progress.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            if (isDropItem)
            {
                return;
            }

            if (isHadAward)
            {
                // With dropTimer at 0, the first item leaves on the next Update, because the timer
                // goes below zero at once.
                dropTimer = 0f;
                isDropItem = true;
                if (isHadPunish)
                {
                    photonView.RPC("RpcAudioBad", PhotonTargets.All);
                }
                else
                {
                    photonView.RPC("RpcAudioGood", PhotonTargets.All);
                }
            }
            else
            {
                Debug.LogWarning("DropItem  not isHadAward");
                CanRoll();      // 能摇了
                animator.Play("idle");
                RpcAudioFail();
            }
        }


        private void RpcSendAudioEvent(string method_name,bool play = true)
        {
            // Calls the named RPC on every client with the argument true.
            photonView.RPC(method_name, PhotonTargets.All, new object[] { true });
        }

        [PunRPC]
        protected void RpcAudioActive(bool play)
        {
            if (play)
            {
                ddSystem.audioMgr.playSoundEffect(AudioCategory.OneArmBandit_active.ToString(), true, false, true);
            }
            else
            {
                ddSystem.audioMgr.stopSoundEffect(AudioCategory.OneArmBandit_active.ToString());
            }
        }

        [PunRPC]
        protected void RpcAudioGood()
        {
            ddSystem.audioMgr.playSoundEffect(AudioCategory.OneArmBandit_good.ToString(),false,false,true);
        }


        [PunRPC]
        protected void RpcAudioBad()
        {
            ddSystem.audioMgr.playSoundEffect(AudioCategory.OneArmBandit_bad.ToString(),false,false,true);
        }

        [PunRPC]
        protected void RpcAudioFail()
        {
            ddSystem.audioMgr.playSoundEffect(AudioCategory.OneArmBandit_fail.ToString(), false, false, true);
        }


        [PunRPC]
        protected void RpcPunish(int player_id)
        {
            StartCoroutine(thunderPunish(player_id));
        }


        IEnumerator thunderPunish(int player_id)
        {
            // After 0.5 s, takes a thunder effect, sets its damage from the punished creature and
            // places it.
            yield return new WaitForSeconds(0.5f);
            GameObject thunder_obj = ddSystem.effectsMgr.getEffectByName("thunder");
            Transform thunder_damageObj = thunder_obj.transform.Find("noumenon/damageObject");
            if (thunder_damageObj != null)
            {
                DamageInfo dInfo = thunder_damageObj.GetComponent<DamageInfo>();

                Creature player = PhotonView.Find(player_id).GetComponent<Creature>();

                // Max HP 100 and defence 10 give (int)(10 + 8) = 18 damage.
                dInfo.damage = (int)(player.propertiesInspector.maxHp * 0.1f + player.propertiesInspector.defence * 0.8f);
                dInfo.hard_value = 1;

                // 放到它的位置的地面上吧
                Vector3 pos = player.transform.position;
                pos.y -= 0.15f;
                thunder_obj.transform.position = pos;
                // Every hero-layer child whose name contains "scarecrow" moves the effect again,
                // to 0.1 below that child. The last such child decides the final spot, overriding
                // the player position.
                for (int i = 0; i < ddSystem.stageCtrl.cur_stage.hero_layer.childCount; i++)
                {
                    Transform child = ddSystem.stageCtrl.cur_stage.hero_layer.GetChild(i);
                    if (child != null && child.name.Contains("scarecrow"))
                    {
                        Vector3 pos_2 = child.position;
                        pos_2.y -= 0.1f;
                        thunder_obj.transform.position = pos_2;
                    }
                }
            }
        }

        /// <summary>
        /// 更新吐出道具
        /// </summary>
        private void UpdateDropItem()
        {
            // Only the master drops items; other clients see the items through their DropEntity
            // movement.
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            // 惩罚的话，不掉物品
            if (isHadPunish)
            {
                // No item leaves. The drop ends, and every client runs the thunder punishment on
                // the player who spun.
                EndDropItem();
                photonView.RPC("RpcPunish", PhotonTargets.All, new object[] { playerId });
                return;
            }

            if (item_list.Count == 0)
            {
                EndDropItem();
                return;
            }

            dropTimer -= Time.deltaTime;
            if (dropTimer < 0f)
            {
                // Items leave at random gaps of 0.05 to 0.2 s.
                dropTimer = UnityEngine.Random.Range(0.05f, 0.2f);

                int index = UnityEngine.Random.Range(0, item_list.Count);
                Item item = item_list[index];
                if (item == null)
                {
                    // A null entry is not removed from the list; the drop ends on it only when it
                    // is the last entry.
                    if (item_list.Count == 1)
                    {
                        EndDropItem();
                    }
                    return;
                }
                item.gameObject.SetActive(true);
                DropEntity drop = item.GetComponent<DropEntity>();
                item.transform.position = transform.position;
                // Integer Range excludes the max, so angles run from -150 to -31 degrees and the
                // vertical speed is always negative. Between -120 and -60 the speed is cut to 70
                // percent: -90 at speed 4 gives 0 horizontal and -2.8 vertical.
                int angle = UnityEngine.Random.Range(-150, -30);
                float speed = UnityEngine.Random.Range(2.5f, 6f);
                if (angle < -60 && angle > -120)
                {
                    speed *= 0.7f;
                }
                float horSpeed = Mathf.Cos(angle * Mathf.Deg2Rad) * speed;
                float verSpeed = Mathf.Sin(angle * Mathf.Deg2Rad) * speed;

                // 重新打开阴影上的碰撞体
                item.transform.Find("shadow").GetComponent<BoxCollider2D>().enabled = true;

                // The item is removed before Drop, so it cannot be picked again.
                item_list.Remove(item);
                drop.Drop(horSpeed, verSpeed, transform.position);
            }
        }

        private void EndDropItem()
        {
            // Clears the drop flags on the master. isRollling stays set until CloseDelay reaches
            // CanRoll.
            isDropItem = false;
            isHadPunish = false;
            photonView.RPC("CloseMouth", PhotonTargets.All);
        }

        [PunRPC]
        protected void CloseMouth()
        {
            StartCoroutine(CloseDelay());
        }

        IEnumerator CloseDelay()
        {
            // 0.5 s, then the close animation, another 0.5 s, and CanRoll waits a further 0.5 s.
            // Spinning is therefore possible again about 1.5 s after CloseMouth.
            yield return new WaitForSeconds(0.5f);

            animator.Play("close_mouth");

            yield return new WaitForSeconds(0.5f);

            // 改成播放完关闭动画后才能摇，免得太快了跟机器框图跟不上
            CanRoll();
        }


        IEnumerator DelayCheckDropItem()
        {
            // Waits 0.5 s after open_mouth was played before the drop starts.
            yield return new WaitForSeconds(0.5f);

            DropItem();
        }

        public void RollingEnd()
        {
            // Called by each reel; the third call finishes the spin. It runs on every client and
            // acts on the local isHadAward.
            rollindEndNum++;
            if (rollindEndNum >= 3)
            {
                if (isHadAward)
                {
                    animator.Play("open_mouth");
                    StartCoroutine(DelayCheckDropItem());
                }
                else
                {
                    // RpcAudioFail is called directly here, so the fail sound plays only on this
                    // client.
                    CanRoll();      // 木有吐出道具，能摇了
                    animator.Play("idle");
                    RpcAudioFail();
                }

                // 自己摇奖时 成就Target + 1
                PhotonView myPlayer = PhotonView.Find(playerId);
                // The achievement is counted only on the client that owns the view of the player
                // who spun.
                if (myPlayer != null && myPlayer.isMine)
                {
                    ddSystem.achievementMgr.SaveAchievementDataInPrefs(AchievementType.Gambler, 1);
                }
            }

            // 摇完之后，停下警报声
            RpcAudioActive(false);
        }
        [DoNotRenameAttribute]
        private void CanRoll()
        {
            StartCoroutine(CanRollRelay());
        }

        IEnumerator CanRollRelay()
        {
            yield return new WaitForSeconds(0.5f);

            // From here, Interaction accepts a new spin again, provided the start-up timer has
            // also run out.
            isRollling = false;
        }

        private int GetPrice()
        {
            // The price grows by 2 per level: level 3 gives 4 + 6 = 10.
            return basePrice + 2 * (int)ddSystem.stageCtrl.level;
        }
    }
}
