using System;
using System.IO;
using System.Linq;
using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Start.Tests
{
    /// <summary>Shops, NPCs, chests and scene machines, from the start to the start
    /// stage, where the start places NPCs, a chest, the shop, machines and pedestals in the hall.</summary>
    public class JobsNpcTests
    {
        /// <summary>The start's way from the main menu to the start stage, on a returning record.</summary>
        static Hero ToStartStage(string save = "returning", Action<System.Text.Json.Nodes.JsonNode> editRecord = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "npc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Saves", save, "PlayerPrefs.json"), Path.Combine(dir, "PlayerPrefs.json"));
            if (editRecord != null)
            {
                var prefs = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")));
                var data = System.Text.Json.Nodes.JsonNode.Parse((string)prefs["string"]["data"]);
                editRecord(data["record"][0]);
                prefs["string"]["data"] = data.ToJsonString();
                File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), prefs.ToJsonString());
            }
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            foreach (string c in new[] { "frames 600", "press Return", "frames 30", "press Return", "frames 600", "press Return", "frames 30", "press Return", "frames 600", "press Escape", "frames 30", "press Return", "frames 900", "press RightArrow 150", "frames 180" })
                Program.Run(c);
            Assert.Equal("StartStage", SceneManager.GetActiveScene().name);
            Hero hero = DDSystem.Instance.GetLocalPlayer();
            Assert.True(hero.transform.position.y > 12, "the hero came into the hall: " + hero.transform.position);
            return hero;
        }

        /// <summary>Walks the hero with the arrow keys, up or down first, to about (x, y).</summary>
        static void GoTo(Hero hero, float x, float y)
        {
            for (int i = 0; i < 400 && Mathf.Abs(hero.transform.position.y - y) > 0.2f; i++)
                Program.Run(hero.transform.position.y < y ? "press UpArrow 2" : "press DownArrow 2");
            for (int i = 0; i < 1000 && Mathf.Abs(hero.transform.position.x - x) > 0.2f; i++)
                Program.Run(hero.transform.position.x < x ? "press RightArrow 2" : "press LeftArrow 2");
            Program.Run("frames 5");
        }

        /// <summary>Walks the hero to a spot by the NPC where it is in focus and no item lying
        /// about is (the confirm key would pick that up first).</summary>
        static void StandClearOfItems(Hero hero, Solvenex.Npc npc)
        {
            Program.Run("frames 120");
            Vector3 at = npc.transform.position;
            foreach (Vector2 spot in new[] { new Vector2(0.5f, 0), new Vector2(-0.5f, 0), new Vector2(0.9f, 0), new Vector2(-0.9f, 0), new Vector2(0.5f, 1.2f), new Vector2(0.5f, -1.2f) })
            {
                GoTo(hero, at.x + spot.x, at.y + spot.y);
                if (hero.FocusNpc == npc && hero.FocusItemOnGround == null)
                    return;
            }
            Assert.Fail("no spot by " + npc.name + " clear of items");
        }

        static int Money(Hero hero) => DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId).GetMoney();

        /// <summary>The first stand's goods: walking left from the gate onto it.</summary>
        static Item WalkToFirstStand(Hero hero)
        {
            GoTo(hero, -4, 13);
            Item goods = hero.FocusItemOnGround;
            Assert.NotNull(goods);
            Assert.True(goods.IsForSale);
            return goods;
        }

        /// <summary>The goods on a shop stand are bought with the confirm key; the price is paid
        /// from the hero's money and the goods go to the hero.</summary>
        [Fact]
        public void BuyFromShopStand()
        {
            Hero hero = ToStartStage();
            DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId).AddMoneyOnServer(50);
            Item goods = WalkToFirstStand(hero);
            Assert.Equal(10, goods.price);
            Program.Run("press Return");
            Program.Run("frames 30");
            Assert.Equal(40, Money(hero));
            Assert.True(goods.isPickup);
            Assert.False(goods.IsForSale);
        }

        /// <summary>Short of money, the purchase is refused and the hero says so; the goods stay for sale.</summary>
        [Fact]
        public void PurchaseRefusedWhenMoneyIsShort()
        {
            Hero hero = ToStartStage();
            Item goods = WalkToFirstStand(hero);
            Program.Run("press Return");
            Program.Run("frames 120");
            Assert.Equal(0, Money(hero));
            Assert.True(goods.IsForSale);
            Assert.False(goods.isPickup);
            Assert.Equal("I don't have enough money.", hero.dialogBox.transform.Find("content").GetComponent<UnityEngine.UI.Text>().text);
        }

        /// <summary>A free buy takes the goods without paying, once.</summary>
        [Fact]
        public void FreeBuyTakesGoodsWithoutPaying()
        {
            Hero hero = ToStartStage();
            hero.IsFreeToBuy = true;
            Item goods = WalkToFirstStand(hero);
            Program.Run("press Return");
            Program.Run("frames 30");
            Assert.True(goods.isPickup);
            Assert.False(hero.IsFreeToBuy);
        }

        static string Said(DialogBox box) => box.transform.Find("content").GetComponent<UnityEngine.UI.Text>().text;

        /// <summary>The confirm key next to an NPC starts the talk; each press shows its next line
        /// in its dialog box, and the press after the last ends the talk.</summary>
        [Fact]
        public void TalkToNpc()
        {
            Hero hero = ToStartStage();
            GoTo(hero, 4.5f, 13);
            Solvenex.Npc npc = hero.FocusNpc;
            Assert.Equal("Prisoner", npc?.name);
            Program.Run("press Return");
            Program.Run("frames 120");
            Assert.True(hero.m_isTalking);
            Assert.Equal("They locked me up too.", Said(npc.dialogBox));
            Program.Run("press Return");
            Program.Run("frames 120");
            Assert.Equal("The stairs are to the right.", Said(npc.dialogBox));
            Program.Run("press Return");
            Program.Run("frames 30");
            Assert.False(npc.m_isTalking);
        }

        /// <summary>The confirm key at a chest opens it and it drops its coins; it opens only once.</summary>
        [Fact]
        public void ChestOpensOnce()
        {
            Hero hero = ToStartStage();
            GoTo(hero, 0.5f, 13);
            Chest chest = hero.FocusSceneItem as Chest;
            Assert.NotNull(chest);
            Program.Run("press Return");
            Program.Run("frames 120");
            Assert.False(chest.IsCanInteraction());
            System.Collections.Generic.HashSet<Coin> dropped = new System.Collections.Generic.HashSet<Coin>(UnityEngine.Object.FindObjectsOfType<Coin>());
            Assert.True(dropped.Count > 10);
            chest.Interaction(hero.NetId);
            Program.Run("frames 120");
            Assert.Subset(dropped, new System.Collections.Generic.HashSet<Coin>(UnityEngine.Object.FindObjectsOfType<Coin>())); // no new coin; one under the hero may be picked up
        }

        /// <summary>On a record that has finished a round, the evil mage asks; choosing nightmare
        /// switches the run's difficulty and the record keeps it.</summary>
        [Fact]
        public void EvilMageSwitchesToNightmare()
        {
            Hero hero = ToStartStage("roundup");
            GoTo(hero, -17.5f, 13);
            Assert.Equal("EvilMage", hero.FocusNpc?.name);
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 30", "press UpArrow", "frames 10", "press Return", "frames 60" })
                Program.Run(c);
            Assert.Equal(GameDifficultyMode.DifficultyMode.Nightmare, GameDifficultyMode.getSingleton().Mode);
        }

        /// <summary>On a record in its first round the evil mage is not there.</summary>
        [Fact]
        public void EvilMageAbsentInFirstRound()
        {
            Hero hero = ToStartStage();
            GoTo(hero, -17.5f, 13);
            Assert.Null(hero.FocusNpc);
            Assert.Equal(GameDifficultyMode.DifficultyMode.Normal, GameDifficultyMode.getSingleton().Mode);
        }

        /// <summary>Talks to a trader and answers its offer: greeting, offer, the choice box, then buy
        /// (Up picks the first answer) or not, and the closing line.</summary>
        static void AnswerOffer(Hero hero, bool buy)
        {
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 30" })
                Program.Run(c);
            if (buy)
                Program.Run("press UpArrow");
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 60" })
                Program.Run(c);
        }

        /// <summary>The cat merchant sells for the first price of his list; the price goes up
        /// and the gear he throws out lies by him.</summary>
        [Fact]
        public void BuyFromCatMerchant()
        {
            Hero hero = ToStartStage();
            DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId).AddMoneyOnServer(50);
            GoTo(hero, -23.5f, 13);
            Assert.StartsWith("CatMerchant", hero.FocusNpc?.name);
            CattinessMerchantNpcFunction cat = hero.FocusNpc.GetComponent<CattinessMerchantNpcFunction>();
            int gear = UnityEngine.Object.FindObjectsOfType<Equipment>().Length;
            AnswerOffer(hero, true);
            Assert.Equal(40, Money(hero));
            Assert.Equal(1, cat.PriceIndex);
            Assert.Equal(gear + 1, UnityEngine.Object.FindObjectsOfType<Equipment>().Length);
        }

        /// <summary>Short of the price, the merchant says so and sells nothing.</summary>
        [Fact]
        public void CatMerchantRefusesWhenMoneyIsShort()
        {
            Hero hero = ToStartStage();
            GoTo(hero, -23.5f, 13);
            Solvenex.Npc cat = hero.FocusNpc;
            int gear = UnityEngine.Object.FindObjectsOfType<Equipment>().Length;
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 30", "press UpArrow", "press Return", "frames 120" })
                Program.Run(c);
            Assert.Equal("You can't pay for it.", Said(cat.dialogBox));
            Assert.Equal(0, cat.GetComponent<NpcFunction>().PriceIndex);
            Assert.Equal(gear, UnityEngine.Object.FindObjectsOfType<Equipment>().Length);
        }

        /// <summary>The mysterious smith sells a weapon; on the first level (level index 0) his
        /// price stays at its base, 10, purchase after purchase.</summary>
        [Fact]
        public void BuyWeaponsFromSmith()
        {
            Hero hero = ToStartStage();
            DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId).AddMoneyOnServer(60);
            GoTo(hero, -32.5f, 17);
            Assert.StartsWith("Smith", hero.FocusNpc?.name);
            int weapons = UnityEngine.Object.FindObjectsOfType<Equipment>().Length;
            AnswerOffer(hero, true);
            Assert.Equal(50, Money(hero));
            Assert.Equal(weapons + 1, UnityEngine.Object.FindObjectsOfType<Equipment>().Length);
            // A second talk goes straight to the offer; the weapon thrown out (it lands where its roll
            // sends it, maybe under the hero) is carried off, so the key talks rather than picks it up.
            Solvenex.Npc smith = hero.FocusNpc;
            Program.Run("frames 120");
            foreach (Equipment lying in UnityEngine.Object.FindObjectsOfType<Equipment>())
                if (lying != hero.Weapon && lying != hero.Armor && (lying.transform.position - smith.transform.position).magnitude < 4)
                    lying.transform.position += new Vector3(0, -40, 0);
            StandClearOfItems(hero, smith);
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 30", "press UpArrow", "press Return", "frames 120", "press Return", "frames 60" })
                Program.Run(c);
            Assert.Equal(40, Money(hero));
        }

        /// <summary>The enchanter puts an enchantment on the hero's weapon for the first price of
        /// his list; the next one costs the second.</summary>
        [Fact]
        public void EnchantWeapon()
        {
            Hero hero = ToStartStage();
            DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId).AddMoneyOnServer(50);
            GoTo(hero, -28.5f, 17);
            Assert.StartsWith("Enchanter", hero.FocusNpc?.name);
            Solvenex.Npc enchanter = hero.FocusNpc;
            Assert.Equal(-1, hero.Weapon.EnchantAttributeIndex);
            AnswerOffer(hero, true);
            Assert.Equal(35, Money(hero));
            Assert.NotEqual(-1, hero.Weapon.EnchantAttributeIndex);
            Assert.Equal(1, enchanter.GetComponent<NpcFunction>().PriceIndex);
        }

        /// <summary>The blood altar takes 50 HP for 2 attack, once.</summary>
        [Fact]
        public void AltarTradesHpForAttack()
        {
            Hero hero = ToStartStage();
            GoTo(hero, -29.8f, 13);
            Altar altar = hero.FocusSceneItem as Altar;
            Assert.NotNull(altar);
            int hp = hero.propertiesInspector.CurrentHp, attack = hero.propertiesInspector.attack;
            Program.Run("press Return");
            Program.Run("frames 60");
            Assert.Equal(hp - 50, hero.propertiesInspector.CurrentHp);
            Assert.Equal(attack + 2, hero.propertiesInspector.attack);
            Assert.False(altar.IsCanInteraction());
        }

        /// <summary>With less HP than the altar's price it stays unused and the hero says so.</summary>
        [Fact]
        public void AltarRefusesWhenHpIsShort()
        {
            Hero hero = ToStartStage();
            hero.propertiesInspector.CurrentHp = 40;
            GoTo(hero, -29.8f, 13);
            Altar altar = hero.FocusSceneItem as Altar;
            Program.Run("press Return");
            Program.Run("frames 60");
            Assert.Equal(40, hero.propertiesInspector.CurrentHp);
            Assert.True(altar.IsCanInteraction());
            Assert.Equal("I would die.", Said(hero.dialogBox));
        }

        /// <summary>The face-change machine takes its price and gives the hero a new look.</summary>
        [Fact]
        public void FacialMachineChangesLookForMoney()
        {
            Hero hero = ToStartStage();
            DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId).AddMoneyOnServer(12);
            GoTo(hero, -32.8f, 13);
            Assert.IsType<FacialMachine>(hero.FocusSceneItem);
            // A look no roll gives (a new one is 0 to 999), so that any new one shows.
            HumanAppearance look = hero.GetComponent<HumanAppearance>();
            look.DNA = 1000;
            Program.Run("press Return");
            Program.Run("frames 90");
            Assert.Equal(7, Money(hero));
            Assert.InRange(look.DNA, 0, 999);
        }

        static int Supplies() => UnityEngine.Object.FindObjectsOfType<Supply>().Length;

        /// <summary>In the second round, meeting the guard heals a hero up to half his HP, once,
        /// and he throws out his supplies.</summary>
        [Fact]
        public void GuardHealsOnFirstMeeting()
        {
            Hero hero = ToStartStage("roundup");
            hero.propertiesInspector.CurrentHp = 10;
            GoTo(hero, -36.5f, 17);
            Solvenex.Npc guard = hero.FocusNpc;
            Assert.StartsWith("Guard", guard?.name);
            int supplies = Supplies();
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 60" })
                Program.Run(c);
            Assert.Equal((int)(0.5f * hero.propertiesInspector.maxHp), hero.propertiesInspector.CurrentHp);
            Assert.Equal(supplies + 2, Supplies());
            Assert.True(guard.GetComponent<GuardNpcFunction>().m_isMeet);
            // Once: a second talk is plain and heals nothing.
            hero.propertiesInspector.CurrentHp = 10;
            foreach (string c in new[] { "press Return", "frames 120" })
                Program.Run(c);
            Assert.Equal("Stay safe.", Said(guard.dialogBox));
            Assert.Equal(10, hero.propertiesInspector.CurrentHp);
        }

        /// <summary>In the first round the guard is not there.</summary>
        [Fact]
        public void GuardAbsentInFirstRound()
        {
            Hero hero = ToStartStage();
            GoTo(hero, -36.5f, 17);
            Assert.Null(hero.FocusNpc);
        }

        /// <summary>The boss pedestal holds one of its list (the iron sword); the hero takes it
        /// for nothing and wields it.</summary>
        [Fact]
        public void TakeWeaponFromBossPedestal()
        {
            Hero hero = ToStartStage();
            GoTo(hero, -12, 17);
            Assert.Equal("Iron_Sword", hero.FocusItemOnGround?.name);
            Assert.False(hero.FocusItemOnGround.IsForSale);
            Program.Run("press Return");
            Program.Run("frames 60");
            Assert.Equal("Iron_Sword", hero.Weapon.itemName);
            Assert.Equal(0, Money(hero));
        }

        /// <summary>The award pedestal and the armour pedestal each hold gear to take for free.</summary>
        [Fact]
        public void AwardAndArmourPedestalsHoldGear()
        {
            Hero hero = ToStartStage();
            GoTo(hero, -8, 17);
            Assert.IsType<Equipment>(hero.FocusItemOnGround);
            Assert.False(hero.FocusItemOnGround.IsForSale);
            GoTo(hero, -16, 17);
            Assert.Equal(Equipment.EquipType.ARMOR, (hero.FocusItemOnGround as Equipment)?.type);
        }

        /// <summary>A treasure dropped at the hero's feet, as a monster drops it, and picked up.</summary>
        static void FindTreasure(Hero hero, Props.TreasureCategory category)
        {
            Props found = DDSystem.Instance.itemDropSys.props_dropSys.GetTreaturePropsByType(hero.transform.position, category);
            Program.Run("frames 90");
            // It springs out a step or two: the hero steps to it.
            for (int i = 0; i < 60 && hero.FocusItemOnGround != found; i++)
            {
                Vector3 d = found.transform.position - hero.transform.position;
                Program.Run(Mathf.Abs(d.x) > 0.3f ? (d.x < 0 ? "press LeftArrow 3" : "press RightArrow 3") : (d.y < 0 ? "press DownArrow 3" : "press UpArrow 3"));
            }
            Assert.Equal(category.ToString(), hero.FocusItemOnGround?.name);
            Program.Run("press Return");
            Program.Run("frames 60");
        }

        /// <summary>With the discount card a shop stand's goods cost 80%: 8 for 10.</summary>
        [Fact]
        public void DiscountCardCutsShopPrice()
        {
            Hero hero = ToStartStage();
            FindTreasure(hero, Props.TreasureCategory.DiscountCard);
            Assert.NotNull(hero.vip_card);
            DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId).AddMoneyOnServer(50);
            Item goods = WalkToFirstStand(hero);
            Program.Run("press Return");
            Program.Run("frames 30");
            Assert.Equal(42, Money(hero));
            Assert.True(goods.isPickup);
        }

        /// <summary>With the gold tooth (sure on the first level) the goods are free and the hero loses a
        /// tenth of his most HP instead.</summary>
        [Fact]
        public void GoldToothTradesLifeForGoods()
        {
            Hero hero = ToStartStage();
            FindTreasure(hero, Props.TreasureCategory.GoldTooth);
            Assert.NotNull(hero.gold_tooth);
            DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId).AddMoneyOnServer(50);
            int hp = hero.propertiesInspector.CurrentHp;
            Item goods = WalkToFirstStand(hero);
            Program.Run("press Return");
            Program.Run("frames 30");
            Assert.Equal(50, Money(hero));
            Assert.True(goods.isPickup);
            Assert.Equal(hp - (int)(hero.propertiesInspector.maxHp * 0.1f), hero.propertiesInspector.CurrentHp);
        }

        /// <summary>A spin of the one-armed bandit costs 4; the reels turn and stop, and this
        /// bandit pays back twice that in coins; the spin is counted.</summary>
        [Fact]
        public void OneArmBanditSpinsForMoney()
        {
            Hero hero = ToStartStage();
            DDSystem.Instance.bagMgr.GetBagSystem(hero.NetId).AddMoneyOnServer(20);
            GoTo(hero, -26.8f, 13);
            Assert.IsType<OneArmBandit>(hero.FocusSceneItem);
            int coins = UnityEngine.Object.FindObjectsOfType<Coin>().Length;
            int spins = StatisticsData.Instance.GetStatisticsPersonalData(hero.UserUniqueID).gamble_num;
            Program.Run("press Return");
            Program.Run("frames 30");
            Assert.Equal(16, Money(hero));
            Assert.Equal(spins + 1, StatisticsData.Instance.GetStatisticsPersonalData(hero.UserUniqueID).gamble_num);
            Program.Run("frames 600");
            Assert.Equal(coins + 8, UnityEngine.Object.FindObjectsOfType<Coin>().Length);
        }

        /// <summary>Short of the price, the bandit does not spin and the hero says so.</summary>
        [Fact]
        public void OneArmBanditRefusesWhenMoneyIsShort()
        {
            Hero hero = ToStartStage();
            GoTo(hero, -26.8f, 13);
            int spins = StatisticsData.Instance.GetStatisticsPersonalData(hero.UserUniqueID).gamble_num;
            Program.Run("press Return");
            Program.Run("frames 60");
            Assert.Equal("I don't have enough money.", Said(hero.dialogBox));
            Assert.Equal(spins, StatisticsData.Instance.GetStatisticsPersonalData(hero.UserUniqueID).gamble_num);
        }

        static int Gear() => UnityEngine.Object.FindObjectsOfType<Equipment>().Length;

        /// <summary>Continue of the start's saved run (start/Saves/continue) into its first-level hall,
        /// where the save's stage NPC states hold the passer-by's request (PasserbyNpcFunction packs
        /// it: 1, the asked item's index, the kind of request, got it, gave back); then to him.</summary>
        static Solvenex.Npc ContinueToPasserby(int request, int potions = 0)
        {
            string dir = Path.Combine(Path.GetTempPath(), "npc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var prefs = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Saves", "continue", "PlayerPrefs.json")));
            var profile = System.Text.Json.Nodes.JsonNode.Parse((string)prefs["string"]["profile"]);
            profile["profile"]["stageNPCState"]["Passerby_other_level_1_1"] = request;
            if (potions > 0)
                profile["profile"]["hero_list"][0]["item_dict"]["Lesser_Healing_Potion"] = potions;
            prefs["string"]["profile"] = profile.ToJsonString();
            File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), prefs.ToJsonString());
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            foreach (string c in new[] { "frames 600", "press Return", "frames 30", "press Return", "frames 900" })
                Program.Run(c);
            Assert.Equal("level1_hall_1", SceneManager.GetActiveScene().name);
            Hero hero = DDSystem.Instance.GetLocalPlayer();
            GoTo(hero, -3.5f, 0);
            Assert.StartsWith("Passerby", hero.FocusNpc?.name);
            return hero.FocusNpc;
        }

        /// <summary>Talks to the passer-by up to his request (a coloured item name types out slowly)
        /// and gives it or not; then the thanks and his gift, or his answer.</summary>
        static string AnswerPasserby(Solvenex.Npc passer, bool give)
        {
            foreach (string c in new[] { "press Return", "frames 300", "press Return", "frames 600" })
                Program.Run(c);
            string request = Said(passer.dialogBox).Replace("<color=#CC0000FF>", "").Replace("</color>", "");
            Program.Run("press Return");
            Program.Run("frames 30");
            if (give)
                Program.Run("press UpArrow");
            foreach (string c in new[] { "press Return", "frames 300", "press Return", "frames 60" })
                Program.Run(c);
            return request;
        }

        static Hero Hero => DDSystem.Instance.GetLocalPlayer();

        /// <summary>The passer-by who asks for 10 gold takes it when given and throws out gear
        /// for the hero; the stage's NPC state keeps that he got it and gave back.</summary>
        [Fact]
        public void TradeWithPasserby()
        {
            Solvenex.Npc passer = ContinueToPasserby(10100);
            int gear = Gear();
            Assert.Equal(150, Money(Hero));
            Assert.Equal("Could you spare me 10 gold?", AnswerPasserby(passer, true));
            Assert.Equal(140, Money(Hero));
            Assert.Equal("Short_Sword", Hero.Weapon?.itemName);
            Assert.Equal(gear + 1, Gear());
            Assert.Equal(10111, DDSystem.Instance.profileMgr.profileHolder.GetCurStageNPCState(passer.name));
        }

        static BagSystem Bag => DDSystem.Instance.bagMgr.GetBagSystem(Hero.NetId);

        /// <summary>The passer-by who asks for the first item of his list (a healing potion) takes it
        /// from the hero's bag.</summary>
        [Fact]
        public void PasserbyTakesTheAskedItem()
        {
            Solvenex.Npc passer = ContinueToPasserby(10000, potions: 1);
            Assert.True(Bag.isHasItemInBagByName("Lesser_Healing_Potion"));
            int gear = Gear();
            AnswerPasserby(passer, true);
            Assert.False(Bag.isHasItemInBagByName("Lesser_Healing_Potion"));
            Assert.Equal(150, Money(Hero));
            Assert.Equal(gear + 1, Gear());
        }

        /// <summary>Given one of the hero's two healing potions, the passer-by takes one: one is
        /// left in the bag.</summary>
        [Fact]
        public void PasserbyGivenOneOfTwoPotionsLeavesOne()
        {
            Solvenex.Npc passer = ContinueToPasserby(10000, potions: 2);
            AnswerPasserby(passer, true);
            Assert.Equal("Thank you! Take this.", Said(passer.dialogBox));
            Assert.Equal(1, Bag.GetAllItemList()["Lesser_Healing_Potion"]);
        }

        /// <summary>Without the asked item the hero can't give it: the passer-by says so and gives nothing.</summary>
        [Fact]
        public void PasserbyWithoutTheAskedItem()
        {
            Solvenex.Npc passer = ContinueToPasserby(10000);
            int gear = Gear();
            AnswerPasserby(passer, true);
            Assert.StartsWith("You have no", Said(passer.dialogBox));
            Assert.Equal(gear, Gear());
            Assert.Equal(10000, DDSystem.Instance.profileMgr.profileHolder.GetCurStageNPCState(passer.name));
        }

        /// <summary>The passer-by whose roll was to ask nothing gives his gift for a talk, taking nothing.</summary>
        [Fact]
        public void PasserbyAskingNothingJustGives()
        {
            Solvenex.Npc passer = ContinueToPasserby(10210);
            int gear = Gear();
            foreach (string c in new[] { "press Return", "frames 300", "press Return", "frames 60" })
                Program.Run(c);
            Assert.Equal("Thank you! Take this.", Said(passer.dialogBox));
            Assert.Equal(150, Money(Hero));
            Assert.Equal("Short_Sword", Hero.Weapon?.itemName);
            Assert.Equal(gear + 1, Gear());
        }

        /// <summary>Refused, the passer-by takes nothing and gives nothing.</summary>
        [Fact]
        public void PasserbyRefused()
        {
            Solvenex.Npc passer = ContinueToPasserby(10100);
            int gear = Gear();
            AnswerPasserby(passer, false);
            Assert.Equal("Never mind.", Said(passer.dialogBox));
            Assert.Equal(150, Money(Hero));
            Assert.Equal(gear, Gear());
        }

        /// <summary>A new record from a fresh data folder: the prologue, then the tutorial, through its
        /// gate and on to the mysterious man past it.</summary>
        static Solvenex.Npc NewRecordToMysteryMan()
        {
            string dir = Path.Combine(Path.GetTempPath(), "npc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            // Single player, the first slot, play; the prologue's ten seconds; the tutorial.
            foreach (string c in new[] { "frames 300", "press Return", "frames 30", "press Return", "frames 300", "press Return", "frames 30", "press Return", "frames 120", "frames 660", "frames 480" })
                Program.Run(c);
            Assert.Equal("chapter2_scene1_tutor", SceneManager.GetActiveScene().name);
            Hero hero = DDSystem.Instance.GetLocalPlayer();
            for (int i = 0; i < 20 && hero.transform.position.x < 25; i++)
                Program.Run("press RightArrow 30");
            GoTo(hero, 40.5f, 0);
            Assert.Equal("MysteryMan", hero.FocusNpc?.name);
            return hero.FocusNpc;
        }

        /// <summary>On a record's first run the mysterious man offers to open the gate; with a
        /// weapon in every hero's hand, yes opens it, he keeps to his plain line after, and the hero walks on through.</summary>
        [Fact]
        public void MysteryManOpensTheGate()
        {
            Solvenex.Npc man = NewRecordToMysteryMan();
            Gate gate = man.GetComponent<MisteryNpcFunction>().gate;
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 30", "press UpArrow", "frames 10", "press Return", "frames 120" })
                Program.Run(c);
            Assert.Equal("There you go.", Said(man.dialogBox));
            Assert.False(gate.isOpen);
            Program.Run("press Return");
            Program.Run("frames 60");
            Assert.True(gate.isOpen);
            Program.Run("press Return");
            Program.Run("frames 120");
            Assert.Equal("Go on.", Said(man.dialogBox));
            Program.Run("press Return");
            Program.Run("frames 30");
            Program.Run("press RightArrow 240");
            Assert.True(DDSystem.Instance.GetLocalPlayer().transform.position.x > 50f);
        }

        /// <summary>Refused, he leaves the gate shut, and it stops the hero.</summary>
        [Fact]
        public void MysteryManRefused()
        {
            Solvenex.Npc man = NewRecordToMysteryMan();
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 120", "press Return", "frames 30", "press Return", "frames 120" })
                Program.Run(c);
            Assert.Equal("As you wish.", Said(man.dialogBox));
            Program.Run("press Return");
            Program.Run("frames 60");
            Assert.False(man.GetComponent<MisteryNpcFunction>().gate.isOpen);
            Program.Run("press RightArrow 240");
            Assert.InRange(DDSystem.Instance.GetLocalPlayer().transform.position.x, 44f, 46f);
        }

        /// <summary>A caged prisoner can't be talked to; the hero strikes the cage with K, it
        /// breaks and frees him, and then he talks.</summary>
        [Fact]
        public void BreakingTheCageFreesThePrisoner()
        {
            Hero hero = ToStartStage();
            Solvenex.Npc prisoner = GameObject.Find("CagedPrisoner").GetComponent<Solvenex.Npc>();
            BreakableEntity cage = prisoner.cage_obj.GetComponent<BreakableEntity>();
            GoTo(hero, -40.5f, 13);
            Assert.Null(hero.FocusNpc);
            for (int i = 0; i < 10 && !cage.IsBreak; i++)
            {
                Program.Run("press K");
                Program.Run("frames 30");
            }
            Assert.True(cage.IsBreak);
            Program.Run("frames 30");
            GoTo(hero, -38f, 13);
            GoTo(hero, -40.5f, 13);
            Assert.Same(prisoner, hero.FocusNpc);
            Program.Run("press Return");
            Program.Run("frames 120");
            Assert.Equal("Thank you for freeing me!", Said(prisoner.dialogBox));
        }

        /// <summary>With his talent learned (level 1), the weapon keeper is in the hall and the
        /// first of his pedestals holds a weapon; the others are put away.</summary>
        [Fact]
        public void WeaponKeeperPutsOutAWeaponForHisTalent()
        {
            ToStartStage(editRecord: r => Talent(r, 1));
            WeaponNpcFunction keeper = GameObject.Find("npc_weaponKeeper").GetComponent<WeaponNpcFunction>();
            Assert.Equal(1, keeper.m_showPedestal_num);
            Assert.Equal(Equipment.EquipType.WEAPON, keeper.m_pedestal[0].GetComponentInChildren<Equipment>()?.type);
            Assert.Equal(new Vector3(200, 200, 0), keeper.m_pedestal[1].transform.localPosition);
            Assert.Equal(new Vector3(200, 200, 0), keeper.m_pedestal[2].transform.localPosition);
            Assert.NotEqual(new Vector3(200, 200, 0), keeper.transform.localPosition);
        }

        /// <summary>Without the talent the weapon keeper and his pedestals are out of the hall.</summary>
        [Fact]
        public void WeaponKeeperAbsentWithoutHisTalent()
        {
            ToStartStage();
            WeaponNpcFunction keeper = GameObject.Find("npc_weaponKeeper").GetComponent<WeaponNpcFunction>();
            Assert.Equal(new Vector3(200, 200, 0), keeper.transform.localPosition);
            Assert.Equal(new Vector3(200, 200, 0), keeper.m_pedestal[0].transform.localPosition);
        }

        static void Talent(System.Text.Json.Nodes.JsonNode record, int index) =>
            record["genius"]["tree_list"][1]["genius_list"] = System.Text.Json.Nodes.JsonNode.Parse("[{\"index\":" + index + ",\"level\":1}]");

        /// <summary>With his talent learned (level 1), the thief keeps one of his two chests in
        /// the hall; the other is put away.</summary>
        [Fact]
        public void ThiefKeepsAChestForHisTalent()
        {
            ToStartStage(editRecord: r => Talent(r, 2));
            ItemsNpcFunction thief = GameObject.Find("npc_itemsKeeper").GetComponent<ItemsNpcFunction>();
            Assert.Equal(1, thief.m_showChest_num);
            Assert.NotEqual(new Vector3(300, 300, 0), thief.m_chestList[0].transform.localPosition);
            Assert.Equal(new Vector3(300, 300, 0), thief.m_chestList[1].transform.localPosition);
        }

        /// <summary>With her talent learned, meeting the alchemist the first time makes her
        /// crucible throw out a potion, once.</summary>
        [Fact]
        public void AlchemistGivesAPotionOnFirstMeeting()
        {
            Hero hero = ToStartStage(editRecord: r => Talent(r, 3));
            GoTo(hero, -53.5f, 17);
            Solvenex.Npc alchemist = hero.FocusNpc;
            Assert.Equal("npc_alchemist", alchemist?.name);
            int potions = UnityEngine.Object.FindObjectsOfType<Potion>().Length;
            foreach (string c in new[] { "press Return", "frames 120", "press Return", "frames 120" })
                Program.Run(c);
            Assert.Equal(potions + 1, UnityEngine.Object.FindObjectsOfType<Potion>().Length);
            Assert.True(alchemist.GetComponent<AlchemistNpcFunction>().m_isMeet);
        }

        /// <summary>In the second round the defeated paladin is in the hall and tells his tale;
        /// in the first he is not.</summary>
        [Fact]
        public void DefeatedPaladinOnlyInSecondRound()
        {
            Hero hero = ToStartStage("roundup");
            GoTo(hero, -24.5f, 17);
            Solvenex.Npc paladin = hero.FocusNpc;
            Assert.StartsWith("DefeatedPaladin", paladin?.name);
            Program.Run("press Return");
            Program.Run("frames 120");
            Assert.Equal("The duke's men beat me.", Said(paladin.dialogBox));

            hero = ToStartStage();
            GoTo(hero, -24.5f, 17);
            Assert.Null(hero.FocusNpc);
        }
    }
}
