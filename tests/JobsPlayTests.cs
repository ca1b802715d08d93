using System;
using System.IO;
using System.Linq;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Start.Tests
{
    /// <summary>Playing a run, from the start as it joins the game: a returning record's
    /// run in the start stage, driven with the keys.</summary>
    public class JobsPlayTests
    {
        /// <summary>From the loading screen to the hero standing in the start stage.</summary>
        static Hero ToStartStage()
        {
            Launch.WithSave("returning");
            Launch.Run(Launch.ToStartStage);
            Launch.Run("frames 900");
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            return DDSystem.Instance.GetLocalPlayer();
        }

        /// <summary>From the first room through its gate into the hall.</summary>
        static Hero ToHall()
        {
            Hero hero = ToStartStage();
            for (int i = 0; i < 10 && hero.transform.position.y < 10f; i++)
                Program.Run("press RightArrow 20");
            Program.Run("frames 120");
            Assert.True(hero.transform.position.y > 10f, "the hero is in the hall");
            return hero;
        }

        /// <summary>Walks the hero by small steps towards the target until done() holds (at most 100 steps).</summary>
        static void StepTowards(Hero hero, Transform target, Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Vector3 d = target.position - hero.transform.position;
                Program.Run(Mathf.Abs(d.y) > 0.2f ? (d.y > 0 ? "press UpArrow 3" : "press DownArrow 3") : (d.x > 0 ? "press RightArrow 3" : "press LeftArrow 3"));
            }
        }

        /// <summary>Walks the hero with the arrow keys until it stands beside the target (dx between
        /// 0.3 and reach, the same depth), facing it. False if it never got there.</summary>
        static bool Approach(Hero hero, Transform target, float reach)
        {
            for (int i = 0; i < 100; i++)
            {
                Vector3 d = target.position - hero.transform.position;
                if (Mathf.Abs(d.y) > 0.3f)
                    Program.Run(d.y > 0 ? "press UpArrow 5" : "press DownArrow 5");
                else if (Mathf.Abs(d.x) > reach || Mathf.Abs(d.x) < 0.3f)
                    Program.Run(d.x > 0 ? "press RightArrow 5" : "press LeftArrow 5");
                else
                {
                    if (hero.getDir() != (d.x > 0 ? 1 : -1))
                        Program.Run(d.x > 0 ? "press RightArrow" : "press LeftArrow");
                    return true;
                }
            }
            return false;
        }

        /// <summary>The hero walks up to the start stage's slime and strikes it with K until it
        /// dies: a blow that lands takes life, and it dies at zero; its death drops coins through the drop systems,
        /// and then it goes.</summary>
        [Fact]
        public void HeroStrikesSlimeUntilItDiesAndDropsCoins()
        {
            Hero hero = ToHall();
            Monster slime = GameObject.Find("Slime").GetComponent<Monster>();
            int hp = slime.propertiesInspector.CurrentHp;
            bool hurtButAlive = false;
            for (int i = 0; i < 40 && slime.IsAlive; i++)
            {
                Assert.True(Approach(hero, slime.transform, 1.2f));
                Program.Run("press K");
                Program.Run("frames 30");
                hurtButAlive |= slime.IsAlive && slime.propertiesInspector.CurrentHp < hp;
            }
            Assert.True(hurtButAlive, "a blow took life without killing");
            Assert.False(slime.IsAlive);
            Assert.Equal(0, slime.propertiesInspector.CurrentHp);
            Program.Run("frames 60");
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Coin>());
            // Its death played, what is left of it goes.
            Program.Run("frames 180");
            Assert.Null(GameObject.Find("Slime"));
        }

        /// <summary>The slime strikes back: a hero that stands beside it loses life to its blows.</summary>
        [Fact]
        public void SlimesBlowHurtsTheHeroBesideIt()
        {
            Hero hero = ToHall();
            Monster slime = GameObject.Find("Slime").GetComponent<Monster>();
            int hp = hero.propertiesInspector.CurrentHp;
            for (int i = 0; i < 40 && hero.propertiesInspector.CurrentHp == hp; i++)
            {
                Approach(hero, slime.transform, 0.8f);
                Program.Run("frames 30");
            }
            Assert.True(hero.propertiesInspector.CurrentHp < hp, "the slime's blow took life");
        }

        /// <summary>Space jumps: the hero's body leaves the ground and lands again.</summary>
        [Fact]
        public void SpaceJumpsAndTheHeroLands()
        {
            Hero hero = ToStartStage();
            Transform body = hero.transform.Find("noumenon");
            float ground = body.localPosition.y, top = ground;
            Program.Run("press Space");
            for (int i = 0; i < 60; i++)
            {
                Engine.Step();
                top = Mathf.Max(top, body.localPosition.y);
            }
            Assert.True(top > ground + 0.3f, "the body rose to " + top);
            Assert.Equal(ground, body.localPosition.y, 2);
        }

        /// <summary>The special attack of a one-handed sword: J held raises the shield, which
        /// stays up while the key is held and goes down when it is let go.</summary>
        [Fact]
        public void HoldingJRaisesTheShieldUntilLetGo()
        {
            Hero hero = ToStartStage();
            Assert.False(hero.isDefenseByShield);
            Input.Press(KeyCode.J);
            Engine.Step(60);
            Assert.True(hero.isDefenseByShield);
            Input.Release(KeyCode.J);
            Engine.Step(30);
            Assert.False(hero.isDefenseByShield);
        }

        /// <summary>A saved run continued in the first level's boss stage: the boss's entrance plays
        /// (the painting), then the fight begins.</summary>
        static (Hero, Monster) ToBossFight()
        {
            Launch.WithSave("boss");
            Launch.Run("frames 600", "press Return", "frames 30", "press Return");
            for (int i = 0; i < 1800 && (DDSystem.Instance.bossStageCtrl == null || !DDSystem.Instance.bossStageCtrl.IsEndPainting); i++)
                Engine.Step();
            Assert.Equal(Scenes.GoblinKingStageName, SceneManager.GetActiveScene().name);
            Assert.True(DDSystem.Instance.bossStageCtrl.IsEndPainting);
            Program.Run("frames 120");
            Assert.Equal(InputController.InputLayer.GAME, DDSystem.Instance.inputCtrl.inputLayer);
            return (DDSystem.Instance.GetLocalPlayer(), GameObject.Find("GoblinKing").GetComponent<Monster>());
        }

        /// <summary>The pause menu's exit during the boss fight: the game quits (Photon stopped first, as the
        /// menu does); once it has quit no frame runs, and its end (the objects destroyed) throws nothing.</summary>
        [Fact]
        public void ExitDuringTheBossFightQuitsWithNoFrameAfter()
        {
            ToBossFight();
            Program.Run("press Escape");
            Program.Run("frames 30");
            foreach (string key in new[] { "DownArrow", "DownArrow", "DownArrow", "DownArrow", "Return", "RightArrow", "Return" })
                Program.Run("press " + key);                                  // exit, yes
            Engine.RunUntilQuit(300);
            Assert.True(Application.isQuitting);
            int thrown = 0, frame = Time.frameCount;
            Application.logMessageReceived += (text, stack, type) => thrown += type == LogType.Exception ? 1 : 0;
            Program.Run("frames 60");
            Assert.Equal(frame, Time.frameCount);
            Engine.Step();
            Program.Shutdown();
            Assert.Equal(0, thrown);
            Assert.Null(UnityEngine.Object.FindObjectOfType<GoblinKing_AI>());
        }

        /// <summary>The boss's entrance, once its skip tip shows, is cut short by the exit key: the
        /// painting ends at once and the heroes have the keys again.</summary>
        [Fact]
        public void ExitKeySkipsTheBossEntrance()
        {
            Launch.WithSave("boss");
            Launch.Run("frames 600", "press Return", "frames 30", "press Return");
            for (int i = 0; i < 1800 && DDSystem.Instance.inputCtrl.inputLayer != InputController.InputLayer.Listener; i++)
                Engine.Step();
            Assert.Equal(InputController.InputLayer.Listener, DDSystem.Instance.inputCtrl.inputLayer);
            Assert.False(DDSystem.Instance.bossStageCtrl.IsEndPainting);
            Program.Run("press Escape");
            Program.Run("frames 10");
            Assert.True(DDSystem.Instance.bossStageCtrl.IsEndPainting);
            Program.Run("frames 60");
            Assert.Equal(InputController.InputLayer.GAME, DDSystem.Instance.inputCtrl.inputLayer);
        }

        /// <summary>The hero strikes the Goblin King's cart until it breaks: the boss stage sees
        /// the boss fall; the war axe it held locked joins the level's drop table and is saved in the
        /// record as unlocked; the king goes into the manual; the achievement King Slayer is given.</summary>
        [Fact]
        public void KillingTheGoblinKingUnlocksHisAxeRecordsHimAndGivesTheAchievement()
        {
            (Hero hero, Monster boss) = ToBossFight();
            Func<bool> axeDrops = () => DDSystem.Instance.equipMgr.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_1).Any(e => e.itemName == "War_Axe");
            Assert.False(axeDrops());
            Steamworks.SteamUserStats.GetAchievement(AchievementType.King_Slayer.ToString(), out bool gained);
            Assert.False(gained);
            for (int i = 0; i < 60 && boss.IsAlive; i++)
            {
                Assert.True(Approach(hero, boss.transform, 1.5f));
                Program.Run("press K");
                Program.Run("frames 30");
            }
            Assert.False(boss.IsAlive);
            Program.Run("frames 600");
            Assert.True(axeDrops());
            Assert.True(DDSystem.Instance.gameDataMgr.GetIsHadUnLockEntity("Goblin_King"));
            Assert.Contains("War_Axe", (System.Collections.Generic.List<string>)Assert.Single(DDSystem.Instance.gameDataMgr.recordMgr_list).GetUnLockEquip());
            Assert.True(DDSystem.Instance.manualDataMgr.monster_list.ContainsKey("Goblin_King_Rider"));
            Steamworks.SteamUserStats.GetAchievement(AchievementType.King_Slayer.ToString(), out gained);
            Assert.True(gained);
        }

        /// <summary>The cart's axe hurts a hero in its way: the hero at the cart's depth loses
        /// life as the rolling cart reaches him, and the cart, having struck him, brakes and stands.</summary>
        [Fact]
        public void TheCartsAxeHurtsAHeroInItsWay()
        {
            (Hero hero, Monster boss) = ToBossFight();
            int hp = hero.propertiesInspector.CurrentHp;
            StepTowards(hero, boss.transform, () => hero.propertiesInspector.CurrentHp < hp);
            Assert.True(hero.propertiesInspector.CurrentHp < hp, "the axe took the hero's life");
            Program.Run("frames 60");
            float x = boss.transform.position.x;
            Program.Run("frames 60");
            Assert.Equal(x, boss.transform.position.x);
        }

        /// <summary>A goblin soldier the king calls in strikes a still hero again and again from where
        /// its approach stops (2 from him on his row): each blow that takes life lands while a soldier's hit box is on.</summary>
        [Fact]
        public void GoblinSoldierBesideAStillHeroStrikesHimAgain()
        {
            (Hero hero, _) = ToBossFight();
            Program.Run("press LeftArrow 150");
            int hp = hero.propertiesInspector.CurrentHp, blows = 0;
            for (int i = 0; i < 1500 && blows < 2; i++)
            {
                Engine.Step();
                bool striking = UnityEngine.Object.FindObjectsOfType<AI_Goblin>().Any(g => g.transform.Find("noumenon/damageObject").GetComponent<BoxCollider2D>().enabled);
                if (hero.propertiesInspector.CurrentHp < hp && striking)
                    blows++;
                hp = hero.propertiesInspector.CurrentHp;
            }
            Assert.Equal(2, blows);
        }

        /// <summary>The hall's monsters dead, its gate to the DLC layer stays shut: the DLC is not
        /// owned here, so its way takes no one.</summary>
        [Fact]
        public void DlcGateStaysShutWhenTheDlcIsNotOwned()
        {
            Gate gate = KillTheSlimeAtTheDlcGate(false);
            Assert.False(gate.isOpen);
            Assert.False(gate.stageWay.GetComponent<Collider2D>().enabled);
        }

        /// <summary>The same gate opens its way once the DLC may be played (set by the test,
        /// as a purchase would).</summary>
        [Fact]
        public void DlcGateOpensWhenTheDlcMayBePlayed()
        {
            Gate gate = KillTheSlimeAtTheDlcGate(true);
            Assert.True(gate.isOpen);
            Assert.True(gate.stageWay.GetComponent<Collider2D>().enabled);
        }

        static Gate KillTheSlimeAtTheDlcGate(bool owned)
        {
            Hero hero = ToHall();
            // The flag lives in a static singleton that outlives the launch: it is put back whatever happens.
            ContentUnlockCtrl.Instance.UnlockDLCContent(owned);
            try
            {
                Monster slime = GameObject.Find("Slime").GetComponent<Monster>();
                for (int i = 0; i < 40 && slime.IsAlive; i++)
                {
                    Assert.True(Approach(hero, slime.transform, 1.2f));
                    Program.Run("press K");
                    Program.Run("frames 30");
                }
                Assert.False(slime.IsAlive);
                Program.Run("frames 600");
            }
            finally { ContentUnlockCtrl.Instance.UnlockDLCContent(false); }
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Assert.True(DDSystem.Instance.stageCtrl.cur_stage.isAllMonserKill);
            return GameObject.Find("dlc_gate").GetComponent<Gate>();
        }

        /// <summary>The DLC-stage drop filter: the DLC not owned, the level-2 weapons a drop in the
        /// first level draws from hold the normal sword but not the DLC's blade, and none of the gear the
        /// drop system lets fall is the blade.</summary>
        [Fact]
        public void DlcWeaponDoesNotDropWhenTheDlcIsNotOwned()
        {
            ToStartStage();
            var pool = DDSystem.Instance.equipMgr.GetEquipmentListEqualStageLevel(Equipment.EquipType.WEAPON, StageLevel.level_2);
            Assert.Contains(pool, e => e.itemName == "Iron_Sword");
            Assert.DoesNotContain(pool, e => e.itemName == "Frost_Blade");
            for (int i = 0; i < 40; i++)
            {
                Equipment dropped = DDSystem.Instance.itemDropSys.equip_dropSys.GetAllEquipment(new Vector3(0f, -4f, 0f), ConditionLevel.StageLevel);
                Assert.NotEqual("Frost_Blade", dropped.itemName);
            }
        }

        /// <summary>A dropped coin is picked up when the hero's feet touch it: it goes into the
        /// hero's purse.</summary>
        [Fact]
        public void HeroWalksOverDroppedCoinAndItsMoneyGoesUp()
        {
            Hero hero = ToHall();
            Monster slime = GameObject.Find("Slime").GetComponent<Monster>();
            for (int i = 0; i < 40 && slime.IsAlive; i++)
            {
                Approach(hero, slime.transform, 1.2f);
                Program.Run("press K");
                Program.Run("frames 30");
            }
            Program.Run("frames 60");
            BagSystem bag = DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId);
            int money = bag.GetMoney();
            // Coins that fell together are picked up together: each coin is walked to until it is picked up
            // (a picked coin is moved far away before it is destroyed).
            Coin[] coins = UnityEngine.Object.FindObjectsOfType<Coin>();
            int value = coins.Sum(c => c.value);
            foreach (Coin coin in coins)
                StepTowards(hero, coin.transform, () => coin == null || coin.isWatingDestroySelf);
            Assert.Equal(money + value, bag.GetMoney());
            Assert.True(hero.transform.Find("getMoneyEffect") != null || hero.transform.Find("getBagOfMoneyEffect") != null);   // the pickup's sparkle on the hero
        }

        /// <summary>Strikes the slime in the hall with K until it dies.</summary>
        static void KillTheSlime(Hero hero)
        {
            Monster slime = GameObject.Find("Slime").GetComponent<Monster>();
            for (int i = 0; i < 40 && slime.IsAlive; i++)
            {
                Approach(hero, slime.transform, 1.2f);
                Program.Run("press K");
                Program.Run("frames 30");
            }
            Assert.False(slime.IsAlive);
            Program.Run("frames 60");
        }

        /// <summary>The slime's death draws a passive prop (its drop chance, inspector data, set
        /// sure): the start's common prop, a sapphire, lands in the stage with no exception; picked up by
        /// key, it adds its defence to the hero's.</summary>
        [Fact]
        public void PassivePropDroppedByTheSlimeLiesInTheStageAndIsPickedUp()
        {
            Hero hero = ToHall();
            DDSystem.Instance.itemDropSys.props_dropSys.common_props_drop_prob = 100;
            var exceptions = new System.Collections.Generic.List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text + stack); };
            Application.logMessageReceived += log;
            KillTheSlime(hero);
            Application.logMessageReceived -= log;
            Assert.Empty(exceptions);
            Props gem = UnityEngine.Object.FindObjectsOfType<Props>().Single(p => p.itemName == "Sapphire");
            Assert.Same(DDSystem.Instance.stageCtrl.cur_stage.item_layer, gem.transform.parent);
            int defence = hero.propertiesInspector.defence;
            StepTowards(hero, gem.transform, () => hero.FocusItemOnGround == gem);
            Program.Run("press Return");
            Program.Run("frames 10");
            Assert.True(gem.isPickup);
            Assert.Same(hero, gem.owner);
            Assert.Equal(defence + 2, hero.propertiesInspector.defence);
        }

        /// <summary>An elf the drop code lets fall by the hero (as a chest's), picked up, follows
        /// the hero; through the start stage's way out it goes with him into the next stage.</summary>
        [Fact]
        public void ElfHeldByTheHeroGoesWithHimIntoTheNextStage()
        {
            Hero hero = ToStartStage();
            Props elf = DDSystem.Instance.itemDropSys.props_dropSys.GetElfProps(hero.transform.position + new Vector3(-2f, 0f, 0f));
            Program.Run("frames 60");
            StepTowards(hero, elf.transform, () => hero.FocusItemOnGround == elf);
            Program.Run("press Return");
            Program.Run("frames 10");
            Assert.Same(hero, elf.owner);
            for (int i = 0; i < 20 && SceneManager.GetActiveScene().name == "StartStage"; i++)
                Program.Run("press RightArrow 30");
            Program.Run("frames 300");
            Assert.Equal("level1_hall_1", SceneManager.GetActiveScene().name);
            Assert.True(elf != null, "the elf was not left with the old stage");
            Assert.Same(DDSystem.Instance.stageCtrl.cur_stage.props_layer, elf.transform.parent);
            Assert.Same(hero, elf.owner);
            Program.Run("press RightArrow 60");
            Program.Run("frames 120");
            Assert.True((elf.transform.position - hero.transform.position).magnitude < 3f, "the elf follows the hero");
        }

        /// <summary>The slime's souls (two small ones and a big one), walked over, go to the
        /// hero's souls; the hero falls, the run is over, and the talent screen spends them.</summary>
        [Fact]
        public void SoulsDroppedByTheSlimeArePickedUpAndSpentOnATalent()
        {
            Hero hero = ToHall();
            BagSystem bag = DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId);
            int souls = bag.GetSoul();
            KillTheSlime(hero);
            Soul[] dropped = UnityEngine.Object.FindObjectsOfType<Soul>();
            Assert.Equal(new[] { 1, 1, 10 }, dropped.Select(s => s.value).OrderBy(v => v));
            foreach (Soul soul in dropped)
                StepTowards(hero, soul.transform, () => soul == null || soul.isWatingDestroySelf);
            Assert.Equal(souls + 12, bag.GetSoul());

            hero.die();
            Program.Run("frames 600");
            Program.Run("press Return");
            Program.Run("frames 600");
            Program.Run("press Return");
            Program.Run("frames 600");
            Assert.Equal("GeniusUI", SceneManager.GetActiveScene().name);
            GeniusMgr talents = DDSystem.Instance.gameDataMgr.recordMgr_list[0].geniusMgr;
            Assert.Equal(souls + 12, talents.SoulNum);
            int level = talents.level;
            Program.Run("press LeftArrow");
            Program.Run("press Return");
            Program.Run("frames 5");
            Assert.Equal(level + 1, talents.level);
            Assert.Equal(souls, talents.SoulNum);   // the first talent at level 1: 10 + 1 x 2, the slime's twelve
        }

        /// <summary>The hero holding its weapon walks right through the gate and the hall into the start stage's exit: the next
        /// stage the game picks among the level-1 scenes loads, the hero is moved into it, and the checkpoint is saved with the new stage.</summary>
        [Fact]
        public void HeroWithWeaponWalksIntoTheExitAndTheNextStageLoadsAndIsSaved()
        {
            Hero hero = ToStartStage();
            for (int i = 0; i < 20 && SceneManager.GetActiveScene().name == "StartStage"; i++)
                Program.Run("press RightArrow 30");
            Program.Run("frames 300");
            string scene = SceneManager.GetActiveScene().name;
            Assert.StartsWith("level1_", scene);
            Assert.Same(DDSystem.Instance.stageCtrl.cur_stage.hero_layer, hero.transform.parent);
            Assert.Equal(scene, DDSystem.Instance.profileMgr.StageName);
            Assert.Contains(scene, GameDataPersistance.GetProfile());
        }

        /// <summary>Onward: out of the start stage into the hall (the level's one normal stage, struck
        /// off the run's list once entered), then right into the hall's way out: the normal stages used up,
        /// the game sends that way to the level's boss stage, which loads with the hero in it and is saved.</summary>
        [Fact]
        public void WalkingOutOfTheHallLoadsTheBossStageAndSavesIt()
        {
            Hero hero = ToStartStage();
            for (int i = 0; i < 20 && SceneManager.GetActiveScene().name == "StartStage"; i++)
                Program.Run("press RightArrow 30");
            Program.Run("frames 300");
            Assert.Equal("level1_hall_1", SceneManager.GetActiveScene().name);
            Assert.Equal(Scenes.GoblinKingStageName, DDSystem.Instance.stageCtrl.cur_stage.exit_ways[0].to_scene_name);
            for (int i = 0; i < 40 && SceneManager.GetActiveScene().name == "level1_hall_1"; i++)
                Program.Run("press RightArrow 30");
            Program.Run("frames 300");
            Assert.Equal(Scenes.GoblinKingStageName, SceneManager.GetActiveScene().name);
            Assert.Same(DDSystem.Instance.stageCtrl.cur_stage.hero_layer, hero.transform.parent);
            Assert.Equal(Scenes.GoblinKingStageName, DDSystem.Instance.profileMgr.StageName);
            Assert.Contains(Scenes.GoblinKingStageName, GameDataPersistance.GetProfile());
        }

        /// <summary>A hero whose hand is empty (HeroBase.EmptyHand, as the final chapter empties it)
        /// walks into the start stage's exit: the way takes no one, and the hero says why.</summary>
        [Fact]
        public void HeroWithoutWeaponIsRefusedAtTheExit()
        {
            Hero hero = ToStartStage();
            hero.EmptyHand();
            Assert.Null(hero.Weapon);
            Func<string> said = () => hero.dialogBox.transform.Find("content").GetComponent<UnityEngine.UI.Text>().text;
            for (int i = 0; i < 20 && said() != "get out secret room"; i++)
                Program.Run("press RightArrow 30");
            Assert.Equal("get out secret room", said());
            Program.Run("press RightArrow 60");
            Program.Run("frames 300");
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Assert.False(DDSystem.Instance.stageCtrl.IsStageChanging);
            Assert.Null(hero.focusStageWay);
        }

        /// <summary>The hero picks up the potion lying left of the
        /// spawn with the pickup key; in the bag it goes by an unknown name until drunk; the use key
        /// drinks it: its kind is known from then on and it leaves the bag.</summary>
        [Fact]
        public void PotionPickedUpIsUnknownUntilDrunk()
        {
            Hero hero = ToStartStage();
            BagSystem bag = DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId);
            Potion potion = PickUpThePotion(hero, bag);
            Assert.NotEqual("Lesser Healing Potion", potion.GetItemName());
            Assert.False(DDSystem.Instance.potionMgr.IsHadUsed(Potion.PotionType.Lesser_Healing_Potion));

            Program.Run("press I");
            Program.Run("frames 60");
            Assert.True(DDSystem.Instance.potionMgr.IsHadUsed(Potion.PotionType.Lesser_Healing_Potion));
            Assert.Equal("Lesser Healing Potion", potion.GetItemName());
            Assert.NotSame(potion, bag.GetCurrentItem());
        }

        /// <summary>Walks the hero onto a potion in the first room and picks it up with the key.</summary>
        static Potion PickUpThePotion(Hero hero, BagSystem bag, string name = "Lesser_Healing_Potion")
        {
            Potion potion = GameObject.Find(name).GetComponent<Potion>();
            StepTowards(hero, potion.transform, () => hero.FocusItemOnGround == potion);
            Assert.Same(potion, hero.FocusItemOnGround);
            for (int i = 0; i < 10 && bag.GetCurrentItem() != potion; i++)
            {
                Program.Run("press Return");
                Program.Run("frames 10");
            }
            Assert.Same(potion, bag.GetCurrentItem());
            return potion;
        }

        /// <summary>A potion that transforms: the hero picks up the ferity potion in the first room
        /// and drinks it from the bag (the use key): it takes a beast's form, a werewolf or, less often,
        /// a dog, and the potion leaves the bag.</summary>
        [Fact]
        public void FerityPotionDrunkTurnsTheHeroIntoABeast()
        {
            Hero hero = ToStartStage();
            BagSystem bag = DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId);
            Potion potion = PickUpThePotion(hero, bag, "Ferity_Potion");
            Assert.Same(hero.transform, hero.ShowTransform);

            Program.Run("press I");
            Program.Run("frames 240");
            Component form = hero.ShowTransform.GetComponent<CharacterWereWolf>() ?? (Component)hero.ShowTransform.GetComponent<CharacterAnimal>();
            Assert.NotNull(form);
            Assert.NotSame(potion, bag.GetCurrentItem());
        }

        /// <summary>The hero picks up the demonic pact lying in the first room with the key; it goes
        /// among its treasures. The hero falls: three seconds later it rises at full life as a demon, whose
        /// body is the one shown, and no game over comes; when the demon leaves him, he walks again.</summary>
        [Fact]
        public void HeroHoldingTheDemonicPactDiesAndRisesAsADemon()
        {
            Hero hero = ToStartStage();
            PickUpThePact(hero);

            hero.die();
            Program.Run("frames 60");
            Assert.False(hero.IsAlive);
            Assert.False(hero.IsDemon);
            Program.Run("frames 240");
            Assert.True(hero.IsDemon);
            Assert.True(hero.IsAlive);
            Assert.Equal(hero.propertiesInspector.maxHp, hero.propertiesInspector.CurrentHp);
            Assert.NotNull(hero.ShowTransform.GetComponent<CharacterDemon>());
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Program.Run("frames 900");
            Assert.False(hero.IsDemon);
            float x = hero.transform.position.x;
            Program.Run("press RightArrow 60");
            Assert.True(hero.transform.position.x > x + 1f, "the hero walks again after the demon");
        }

        /// <summary>The demon's claws strike: the hero holding the pact falls beside the slime and
        /// rises as a demon, whose blows (K) take the slime's life.</summary>
        [Fact]
        public void DemonsClawsHurtTheSlime()
        {
            Hero hero = ToStartStage();
            PickUpThePact(hero);
            for (int i = 0; i < 10 && hero.transform.position.y < 10f; i++)
                Program.Run("press RightArrow 20");
            Monster slime = GameObject.Find("Slime").GetComponent<Monster>();
            Assert.True(Approach(hero, slime.transform, 1.2f));
            hero.die();
            Program.Run("frames 300");
            Assert.True(hero.IsDemon);
            int hp = slime.propertiesInspector.CurrentHp;
            for (int i = 0; i < 14 && hero.IsDemon; i++)
            {
                Approach(hero, slime.transform, 1.2f);
                Program.Run("press K");
                Program.Run("frames 30");
            }
            Assert.True(slime.propertiesInspector.CurrentHp < hp, "the claws took life");
        }

        /// <summary>Walks the hero onto the demonic pact in the first room and takes it up with the key.</summary>
        static void PickUpThePact(Hero hero)
        {
            BagSystem bag = DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId);
            Props pact = GameObject.Find("DemonicPact").GetComponent<Props>();
            StepTowards(hero, pact.transform, () => hero.FocusItemOnGround == pact);
            Program.Run("press Return");
            Program.Run("frames 10");
            Assert.True(pact.isPickup);
            Assert.Same(pact, bag.GetTreasureByType(Props.TreasureCategory.DemonicPact));
        }

        /// <summary>A saved run continued in the spider cave: the tumour spider there runs at the hero and lights its
        /// fuse (it reddens); the hero steps up to it, which sets it off at once, and its burst wraps him in a cocoon.</summary>
        static (Hero, Monster) ToTheSpidersBurst()
        {
            (Hero hero, GameObject spider) = ToTheSpidersFuse();
            StepTowards(hero, spider.transform, () => UnityEngine.Object.FindObjectOfType<CharacterCocoon>() != null);
            return (hero, spider.GetComponent<Monster>());
        }

        /// <summary>A saved run continued in the spider cave, until the tumour spider there has lit its fuse.</summary>
        static (Hero, GameObject) ToTheSpidersFuse()
        {
            Launch.WithSave("cave");
            Launch.Run("frames 600", "press Return", "frames 30", "press Return");
            GameObject spider = null;
            for (int i = 0; i < 1800 && (spider == null || spider.transform.Find("noumenon/body").GetComponent<SpriteRenderer>().color.g == 1f); i++)
            {
                Engine.Step();
                spider = GameObject.Find("spider_tumour_grume");
            }
            Assert.Equal(Scenes.CaveStageName, SceneManager.GetActiveScene().name);
            return (DDSystem.Instance.GetLocalPlayer(), spider);
        }

        /// <summary>The tumour spider bursting on a hero 0.7 off in depth (within the 0.8 that sets it
        /// off) hurts him.</summary>
        [Fact]
        public void TumourSpiderBurstingOnAHeroOffInDepthHurtsHim()
        {
            (Hero hero, GameObject spider) = ToTheSpidersFuse();
            int hp = hero.propertiesInspector.CurrentHp;
            Collider2D blast = spider.transform.Find("noumenon/damageObject").GetComponent<Collider2D>();
            float depth = 0f;
            for (int i = 0; i < 300 && !blast.enabled; i++)
            {
                Vector3 d = spider.transform.position + new Vector3(0f, 0.7f) - hero.transform.position;
                Program.Run(Mathf.Abs(d.y) > 0.1f ? (d.y > 0 ? "press UpArrow" : "press DownArrow") : (d.x > 0 ? "press RightArrow" : "press LeftArrow"));
                depth = hero.transform.position.y - spider.transform.position.y;
            }
            Assert.True(blast.enabled, "the spider burst");
            Assert.InRange(depth, 0.6f, 0.8f);
            Program.Run("frames 30");
            Assert.True(hero.propertiesInspector.CurrentHp < hp, "the burst took life");
        }

        /// <summary>The tumour spider's burst wraps the hero in a cocoon, its own body hidden; the arrow keys
        /// now turn the cocoon instead of walking the hero.</summary>
        [Fact]
        public void TumourSpidersBurstWrapsTheHeroInACocoon()
        {
            (Hero hero, _) = ToTheSpidersBurst();
            CharacterCocoon cocoon = UnityEngine.Object.FindObjectOfType<CharacterCocoon>();
            Assert.NotNull(cocoon);
            Program.Run("frames 10");
            Assert.True(hero.IsAlive);
            Assert.False(hero.transform.Find("noumenon/body").gameObject.activeSelf);
            Assert.True((cocoon.transform.position - hero.transform.position).magnitude < 0.1f);
            Vector3 at = hero.transform.position;
            Input.Press(KeyCode.LeftArrow);
            Engine.Step(5);
            Assert.True(cocoon.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("turn_left"));
            Engine.Step(25);
            Input.Release(KeyCode.LeftArrow);
            Assert.True((hero.transform.position - at).magnitude < 0.05f, "the hero did not walk");
        }

        /// <summary>The tumour spider's burst ends it: it dies through Monster.die (the manual counts the kill once),
        /// what is left of it goes, and it hits the cocooned hero once only (its fuse, lit again during the burst, does
        /// not set it off again once it is dead).</summary>
        [Fact]
        public void TumourSpiderDiesOfItsBurst()
        {
            // The blast has caught the hero; the spider is still in its burst.
            (Hero hero, Monster spider) = ToTheSpidersBurst();
            var killed = DDSystem.Instance.manualDataMgr.monster_list;
            int kills = killed.TryGetValue("Spider_TumourGrume", out int k) ? k : 0;
            int hp = hero.propertiesInspector.CurrentHp;
            Program.Run("frames 300");
            Assert.False(spider.IsAlive);
            Assert.Equal(kills + 1, killed["Spider_TumourGrume"]);
            Assert.True(spider == null, "what is left of the spider has gone");
            Assert.Equal(hp, hero.propertiesInspector.CurrentHp);
        }

        /// <summary>The hero stands by the sword in the first room and picks it up with the key:
        /// it wields it, and the short sword it held lies on the floor.</summary>
        [Fact]
        public void HeroSwapsItsSwordForTheOneOnTheFloor()
        {
            Hero hero = ToStartStage();
            Equipment old = hero.Weapon;
            Equipment sword = PickUpTheBroadSword(hero);
            Assert.Equal("Short_Sword", old.itemName);
            Assert.False(old.isPickup);
            Assert.Same(DDSystem.Instance.stageCtrl.cur_stage.item_layer, old.transform.parent);
        }

        /// <summary>Walks the hero onto the broad sword in the first room and takes it up with the key.</summary>
        static Equipment PickUpTheBroadSword(Hero hero)
        {
            Equipment sword = GameObject.Find("Broad_Sword").GetComponent<Equipment>();
            StepTowards(hero, sword.transform, () => hero.FocusItemOnGround == sword);
            Assert.Same(sword, hero.FocusItemOnGround);
            Program.Run("press Return");
            Program.Run("frames 60");
            Assert.Same(sword, hero.Weapon);
            return sword;
        }

        /// <summary>The weapon's skill: with the broad sword in hand the skill key (L) by the
        /// slime strikes it with the sword's whirling cut; the skill is then spent, and the key again
        /// does nothing until it has come back.</summary>
        [Fact]
        public void SkillKeyStrikesWithTheWeaponsSkillThenItCoolsDown()
        {
            Hero hero = ToStartStage();
            PickUpTheBroadSword(hero);
            Assert.True(hero.Skill.IsCanUsed);
            for (int i = 0; i < 10 && hero.transform.position.y < 10f; i++)
                Program.Run("press RightArrow 20");
            Monster slime = GameObject.Find("Slime").GetComponent<Monster>();
            int hp = slime.propertiesInspector.CurrentHp;
            Assert.True(Approach(hero, slime.transform, 1.5f));
            Program.Run("press L");
            Program.Run("frames 60");
            Assert.True(slime.propertiesInspector.CurrentHp < hp, "the skill's cut took life");
            Assert.False(hero.Skill.IsCanUsed);
            hp = slime.propertiesInspector.CurrentHp;
            Assert.True(Approach(hero, slime.transform, 1.5f));
            Program.Run("press L");
            Program.Run("frames 60");
            Assert.Equal(hp, slime.propertiesInspector.CurrentHp);
        }

        /// <summary>The drop key puts the bag's item back on the floor by the hero, where it can
        /// be picked up again.</summary>
        [Fact]
        public void BagItemDroppedLiesOnTheFloorAgain()
        {
            Hero hero = ToStartStage();
            BagSystem bag = DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId);
            Potion potion = PickUpThePotion(hero, bag);
            Program.Run("press R");
            Program.Run("frames 60");
            Assert.Null(bag.GetCurrentItem());
            Assert.False(potion.isPickup);
            Assert.True(potion.gameObject.activeInHierarchy);
            Assert.Same(DDSystem.Instance.stageCtrl.cur_stage.item_layer, potion.transform.parent);
            Assert.True((potion.transform.position - hero.transform.position).magnitude < 3f);
        }

        /// <summary>Continue of the saved run whose bag holds a hunter's trap (the item chosen), two healing
        /// potions and an apple (start/Saves/bag), into its first-level hall.</summary>
        static (Hero, BagSystem) ContinueTheBagRun()
        {
            Launch.WithSave("bag");
            Launch.Run("frames 600", "press Return", "frames 30", "press Return", "frames 1200");
            Assert.Equal("level1_hall_1", SceneManager.GetActiveScene().name);
            Hero hero = DDSystem.Instance.GetLocalPlayer();
            return (hero, DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId));
        }

        /// <summary>The apple eaten from the bag heals, is gone from the bag, and leaves its
        /// leftover flying off in the stage.</summary>
        [Fact]
        public void AppleEatenLeavesTheBagAndItsLeftover()
        {
            (Hero hero, BagSystem bag) = ContinueTheBagRun();
            Program.Run("press U");
            Assert.Equal("Apple", bag.GetCurrentItem().itemName);
            int hp = hero.propertiesInspector.CurrentHp;
            Program.Run("press I");
            Program.Run("frames 60");
            Assert.Equal(hp + 10, hero.propertiesInspector.CurrentHp);
            Assert.False(bag.GetAllItemList().ContainsKey("Apple"));
            Transform leftover = DDSystem.Instance.stageCtrl.cur_stage.temp_objs_layer.Find("Apple_remain");
            Assert.True(leftover != null && leftover.gameObject.activeInHierarchy, "the apple's leftover lies in the stage");
        }

        /// <summary>The hunter's trap dropped from the bag lies on the floor, is picked up again
        /// by key, and is set from the bag (the use key): it leaves the bag.</summary>
        [Fact]
        public void HunterTrapDroppedPickedUpAgainAndUsed()
        {
            (Hero hero, BagSystem bag) = ContinueTheBagRun();
            Props trap = (Props)bag.GetCurrentItem();
            Assert.NotNull(trap.GetComponent<HunterTrap>());
            Program.Run("press R");
            Program.Run("frames 60");
            Assert.False(trap.isPickup);
            Assert.Same(DDSystem.Instance.stageCtrl.cur_stage.item_layer, trap.transform.parent);
            StepTowards(hero, trap.transform, () => hero.FocusItemOnGround == trap);
            Program.Run("press Return");
            Program.Run("frames 10");
            Assert.Same(trap, bag.GetCurrentItem());
            Program.Run("press I");
            Program.Run("frames 60");
            Assert.True(trap.IsUsed);
            Assert.False(bag.GetAllItemList().ContainsKey("HunterTrap"));
        }

        /// <summary>A monster's death rolls for a gate key (KeyDropSys, 5 in 100). Seeded just
        /// before the Dev scene's F3 kills the slime, its drops draw no prop and a key: the key drops where
        /// the slime died, with no exception, and the hero walking over it picks it up.</summary>
        [Fact]
        public void MonsterDeathThatRollsAKeyDropsIt()
        {
            Hero hero = ToHall();
            var exceptions = new System.Collections.Generic.List<string>();
            Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Program.Run("load Dev");
            UnityEngine.Random.InitState(56);
            Program.Run("press F3");
            Program.Run("frames 60");
            Assert.Empty(exceptions);
            GateKey key = Assert.Single(UnityEngine.Object.FindObjectsOfType<GateKey>());
            StepTowards(hero, key.transform, () => key.isPickup);
            Assert.True(key.isPickup);
        }

        /// <summary>Two local players (the keyboard and a pad) start a run; the second hero falls; the
        /// first walks up to it and starts praying with the pickup key: the revive bar's marker runs.</summary>
        static (Hero, Hero, ReviveUI) ToReviveBar()
        {
            string dir = Path.Combine(Path.GetTempPath(), "play-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Saves", "coop", "PlayerPrefs.json"), Path.Combine(dir, "PlayerPrefs.json"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            foreach (string command in new[] { "pad 1", "frames 600", "press Return", "frames 30", "press DownArrow", "frames 10", "press Return", "frames 30",
                "press Return", "frames 60", "press Space", "frames 10", "pad 1 LeftBumper", "frames 10", "press Return", "frames 600",
                "press Return", "frames 30", "press Return", "frames 60", "pad 1 DPadDown", "frames 10", "pad 1 LeftTrigger", "frames 30", "pad 1 LeftTrigger", "frames 600",
                "press Escape", "frames 30", "press Return", "frames 60", "pad 1 RightTrigger", "frames 30", "pad 1 LeftTrigger", "frames 900" })
                Program.Run(command);
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Hero first = DDSystem.Instance.heros[0], second = DDSystem.Instance.heros[1];
            second.die();
            Program.Run("frames 120");
            Assert.False(second.IsAlive);
            StepTowards(first, second.transform, () => first.AnotherDyingHero == second);
            Assert.Same(second, first.AnotherDyingHero);
            Program.Run("frames 30");
            Program.Run("press Return");
            ReviveUI revive = UIMgr.Instance.reviveUIMgr.GetReviveUI(second.name);
            Assert.True(revive.IsSaving);
            return (first, second, revive);
        }

        static void DetachPads()
        {
            foreach (InControl.InputDevice pad in InControl.InputManager.Devices.ToArray())
                InControl.InputManager.DetachDevice(pad);
        }

        /// <summary>The key pressed while the marker is in the zone gets the fallen hero up with
        /// part of its life; once up he walks again.</summary>
        [Fact]
        public void FirstHeroRevivesTheFallenSecond()
        {
            try
            {
                (Hero first, Hero second, ReviveUI revive) = ToReviveBar();
                for (int i = 0; i < 300 && revive.GetReveiveResult() < 0.3f; i++)
                    Engine.Step();
                Program.Run("press Return");
                Program.Run("frames 120");
                Assert.True(second.IsAlive);
                Assert.InRange(second.propertiesInspector.CurrentHp, 1, second.propertiesInspector.maxHp - 1);
                float x = second.transform.position.x;
                Program.Run("pad 1 DPadRight 60");
                Assert.True(second.transform.position.x > x + 1f, "the revived hero walks");
            }
            finally { DetachPads(); }
        }

        /// <summary>The key pressed before the marker reaches the zone fails: the fallen hero
        /// stays down.</summary>
        [Fact]
        public void ReviveMissedLeavesTheHeroDown()
        {
            try
            {
                (Hero first, Hero second, ReviveUI revive) = ToReviveBar();
                Assert.Equal(0f, revive.GetReveiveResult());
                Program.Run("press Return");
                Program.Run("frames 120");
                Assert.False(second.IsAlive);
                Assert.False(revive.IsSaving);
                Assert.True(revive.gameObject.activeSelf);   // the arrow over him shows again
            }
            finally { DetachPads(); }
        }

        /// <summary>Tab shows the hero's sheet with its attack, defence and weapon, and Tab again
        /// hides it.</summary>
        [Fact]
        public void TabShowsTheHerosStatsAndHidesThem()
        {
            Hero hero = ToStartStage();
            Program.Run("press Tab");
            Program.Run("frames 60");
            Assert.True(hero.IsShowProperties);
            Transform grid = UnityEngine.Object.FindObjectOfType<PropertiesInspectorUI>().transform.Find("scroll_rect/grid");
            Assert.StartsWith(((int)hero.propertiesInspector.attack).ToString(), grid.Find("Attack/content").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.StartsWith(((int)hero.propertiesInspector.defence).ToString(), grid.Find("Defend/content").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Contains("Short", grid.Find("Weapon/content").GetComponent<TMPro.TextMeshProUGUI>().text);
            Program.Run("press Tab");
            Program.Run("frames 60");
            Assert.False(hero.IsShowProperties);
        }

        /// <summary>Escape pauses a run offline: time stops (the slime stands still, the hero
        /// doesn't walk); resume (the first entry) lets it go on.</summary>
        [Fact]
        public void PauseStopsTimeOfflineAndResumeGoesOn()
        {
            Hero hero = ToStartStage();
            Transform slime = GameObject.Find("Slime").transform;
            Program.Run("press Escape");
            Program.Run("frames 10");
            Assert.Equal(0f, MyTime.timeScale);
            Assert.Equal(InputController.InputLayer.PauseMenu, DDSystem.Instance.inputCtrl.inputLayer);
            Vector3 slimeAt = slime.position, heroAt = hero.transform.position;
            Program.Run("frames 120");
            Program.Run("press RightArrow 30");
            Assert.Equal(slimeAt, slime.position);
            Assert.Equal(heroAt, hero.transform.position);

            Program.Run("press Return");      // resume
            Program.Run("frames 30");
            Assert.Equal(1f, MyTime.timeScale);
            Assert.Equal(InputController.InputLayer.GAME, DDSystem.Instance.inputCtrl.inputLayer);
            Program.Run("press RightArrow 30");
            Assert.NotEqual(heroAt, hero.transform.position);
        }

        /// <summary>Back to the main menu is asked first; no keeps the run paused, yes goes
        /// to the main menu.</summary>
        [Fact]
        public void PauseBackToMainMenuAsksThenGoes()
        {
            ToStartStage();
            Program.Run("press Escape");
            Program.Run("frames 10");
            Program.Run("press DownArrow");   // main menu
            Program.Run("press Return");
            Program.Run("frames 10");
            Program.Run("press Return");      // no (the question starts on no)
            Program.Run("frames 60");
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Assert.Equal(0f, MyTime.timeScale);
            Program.Run("press Return");      // main menu again
            Program.Run("frames 10");
            Program.Run("press RightArrow");  // yes
            Program.Run("press Return");
            Program.Run("frames 600");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }
    }
}
