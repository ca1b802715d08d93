using System.Collections.Generic;
using Solvenex;
using UnityEngine;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// What the start stage's hall holds, along its floor where the first room's gate lets the heroes
    /// in (y 13) and along its back (y 17): NPCs to talk to, trade with and be given things by, a
    /// chest, the shop with its four stands, scene machines and reward pedestals; each as its prefab
    /// and the place the stage gives it.
    /// </summary>
    public static class Stations
    {
        public static void Register()
        {
            for (int i = 0; i < (int)GameLanguage.None; i++)
                Resources.Register("UI/DialogBoxSelection_" + (GameLanguage)i, DialogBoxSelection);
            Resources.Register("DiscountCard", DiscountCard);
            Resources.Register("GoldTooth", GoldTooth);
            Resources.Register("Iron_Sword", () => Prefabs.Equip("Iron_Sword", Solvenex.Equipment.EquipType.WEAPON, Solvenex.Equipment.EquipCategory.SINGLE_HANDED_MELEE));
            Resources.Register("Chain_Mail", () => Prefabs.Equip("Chain_Mail", Solvenex.Equipment.EquipType.ARMOR, Solvenex.Equipment.EquipCategory.LIGHT));
        }

        /// <summary>The shop's treasures a hero can find: the discount card and the gold tooth (out
        /// of the manual until found).</summary>
        public static void Treasures(PropsMgr mgr)
        {
            foreach (Props.TreasureCategory category in new[] { Props.TreasureCategory.DiscountCard, Props.TreasureCategory.GoldTooth })
            {
                string name = category.ToString();
                mgr.passive_treasure_list.Add(new PropsInfo
                {
                    itemName = name, typeIndex = name, isCanDrop = true, icon_name = name, visible = false,
                    itemNameForShow = Text(name), intro = Text(name),
                    dropConditions = new DropConditions { stageLevel = StageLevel.level_1, stageType = StageType.Normal },
                    props_type = Props.PropsType.Passive, passive_type = Props.PassiveType.Treasure, treasure_category = category,
                    drop_num = 1, drop_allow_player_num = 1,
                });
            }
        }

        /// <summary>A treasure lying in the stage: its body, shadow, pickup range and what it does.</summary>
        public static GameObject Treasure(Props.TreasureCategory category, System.Type effect)
        {
            string name = category.ToString();
            GameObject go = Obj(name, null, typeof(PhotonView));
            Obj("noumenon", go.transform, typeof(SpriteRenderer), typeof(BoxCollider2D));
            Obj("shadow", go.transform, typeof(BoxCollider2D));
            Props props = go.AddComponent<Props>();
            props.itemName = name;
            props.index_str = name;
            props.icon = Resources.Load<Sprite>("Props/" + name);
            props.props_type = Props.PropsType.Passive;
            props.passive_type = Props.PassiveType.Treasure;
            props.treasure_category = category;
            Item(go);
            go.AddComponent(effect);
            return go;
        }

        static GameObject DiscountCard()
        {
            GameObject go = Treasure(Props.TreasureCategory.DiscountCard, typeof(ShopVIPCard));
            go.GetComponent<ShopVIPCard>().disCountTips_prefab = Engine.BuildAsset(() =>
            {
                GameObject tips = Obj("DiscountTips", null, typeof(RectTransform), typeof(DiscountCardEffect));
                Obj("price_text", tips.transform, typeof(TMPro.TextMeshProUGUI));
                return tips;
            });
            return go;
        }

        static GameObject GoldTooth()
        {
            GameObject go = Treasure(Props.TreasureCategory.GoldTooth, typeof(ShopGoldTooth));
            ShopGoldTooth tooth = go.GetComponent<ShopGoldTooth>();
            // Sure to give the first level's goods free.
            tooth.free_percent_by_level = new List<int> { 100, 50, 40, 30, 20, 10 };
            Set(tooth, "gold_tooth", Engine.BuildAsset(() => Obj("gold_tooth", null, typeof(SpriteRenderer))));
            Set(tooth, "gold_tooth_effect", Engine.BuildAsset(() =>
            {
                GameObject shine = Obj("gold_tooth_shine", null, typeof(PhysicalSimulate));
                Obj("noumenon", shine.transform, typeof(SpriteRenderer));
                return shine;
            }));
            return go;
        }

        /// <summary>The gear of the second level, which shops and chests of the first may offer.</summary>
        public static void SecondLevelGear(EquipmentMgr mgr)
        {
            EquipmentInfo Gear(string name, Solvenex.Equipment.EquipType type)
            {
                EquipmentInfo info = new EquipmentInfo
                {
                    itemName = name, typeIndex = name, isCanDrop = true, icon_name = name,
                    itemNameForShow = Text(name.Replace('_', ' ')), intro = Text(name.Replace('_', ' ')),
                    dropConditions = new DropConditions { stageLevel = StageLevel.level_2, stageType = StageType.Normal },
                    type = type, category = type == Solvenex.Equipment.EquipType.WEAPON ? Solvenex.Equipment.EquipCategory.SINGLE_HANDED_MELEE : Solvenex.Equipment.EquipCategory.LIGHT,
                    manual_intor = Text(name.Replace('_', ' ')),
                };
                return info;
            }
            mgr.weapons.Add(Gear("Iron_Sword", Solvenex.Equipment.EquipType.WEAPON));
            mgr.armors.Add(Gear("Chain_Mail", Solvenex.Equipment.EquipType.ARMOR));
        }

        /// <summary>The tip over a hero whose next buy is free.</summary>
        public static void NotInNetwork(PrefabsNotInNetwork prefabs)
        {
            prefabs.FreeToBuyTip_prefab = Engine.BuildAsset(() => Obj("FreeToBuyTip", null, typeof(SpriteRenderer), typeof(FreeToBuyTipObj)));
        }

        /// <summary>The enchantments the enchanter draws from.</summary>
        public static void Attributes(AttributesMgr mgr)
        {
            Equipment.EquipAttribute Attr(Equipment.EquipAttributeType type, int value) => new Equipment.EquipAttribute { type = type, value = value };
            mgr.attribute_enchant = new[] { Attr(Equipment.EquipAttributeType.ATTACK, 3), Attr(Equipment.EquipAttributeType.DEFENCE, 3), Attr(Equipment.EquipAttributeType.HP, 10) };
        }

        /// <summary>The in-game UI root's pool of the pop-ups of money paid.</summary>
        public static void InGameUI(Transform game)
        {
            Obj("MoneyValueMgr", game, typeof(MoneyValueMgr));
        }

        /// <summary>What a weapon, armour or treasure lying in the stage is picked up and dropped by,
        /// and its price in a shop.</summary>
        public static void Item(GameObject item)
        {
            Item it = item.GetComponent<Item>();
            it.price = 10;
            it.itemNameForShow = Text(item.name.Replace('_', ' '));
            it.intro = Text(item.name.Replace('_', ' '));
            item.AddComponent<DropEntity>();
            BoxCollider2D pickup = Obj("pickup", item.transform, typeof(BoxCollider2D), typeof(ItemCollideConfirmPickup)).GetComponent<BoxCollider2D>();
            pickup.isTrigger = true;
            pickup.size = new Vector2(1f, 3f);
        }

        /// <summary>The start's "said NAME" command: what the NPC of that name, or the local hero
        /// ("hero"), shows in its dialog box.</summary>
        public static void Said(string name)
        {
            GameObject who = name == "hero" ? DDSystem.Instance.GetLocalPlayer()?.gameObject : GameObject.Find(name);
            DialogBox box = who?.GetComponent<Solvenex.Npc>()?.dialogBox ?? who?.GetComponent<Creature>()?.dialogBox;
            string text = box != null && box.gameObject.activeInHierarchy ? box.transform.Find("content").GetComponent<UnityEngine.UI.Text>().text : "(nothing)";
            System.Console.WriteLine("[said] " + name + ": " + text);
        }

        /// <summary>The height of the hall's floor the heroes walk along from the gates.</summary>
        const float Hall = 13f;
        /// <summary>And of its back, further up.</summary>
        const float UpperHall = 17f;

        public static void StartStage(GameStage stage)
        {
            Transform other = stage.transform.Find("entity/other");
            Talker(other, new Vector3(4f, Hall, 0f));
            Chest(other, new Vector3(0f, Hall, 0f));
            Shop(other, new Vector3(-4f, Hall, 0f));
            EvilMage(other, new Vector3(-18f, Hall, 0f));
            CatMerchant(other, new Vector3(-24f, Hall, 0f));
            Bandit(other, new Vector3(-27f, Hall, 0f));
            Altar(other, new Vector3(-30f, Hall, 0f));
            FacialMachine(other, new Vector3(-33f, Hall, 0f));
            Pedestals(other);
            DefeatedPaladin(other, new Vector3(-25f, UpperHall, 0f));
            Enchanter(other, new Vector3(-29f, UpperHall, 0f));
            Smith(other, new Vector3(-33f, UpperHall, 0f));
            Guard(other, new Vector3(-37f, UpperHall, 0f));
            CagedPrisoner(other, new Vector3(-41f, Hall, 0f));
            WeaponKeeper(other, new Vector3(-42f, UpperHall, 0f));
            ItemsKeeper(other, new Vector3(-45f, Hall, 0f));
            Alchemist(other, new Vector3(-54f, UpperHall, 0f));
        }

        /// <summary>What a hall of the first level holds besides its chest: a passer-by, whose request
        /// a saved run keeps in the stage's NPC states.</summary>
        public static void HallStage(GameStage stage)
        {
            Passerby(stage.transform.Find("entity/other"), new Vector3(-4f, 0f, 0f));
        }

        /// <summary>The talents that bring the gift NPCs, the second to fourth geniuses of the second
        /// tree: the weapon keeper (a pedestal of his a level), the thief (a chest of his a level) and
        /// the alchemist (a potion from her crucible).</summary>
        public static void Geniuses(GeniusMgr mgr)
        {
            Transform tree = mgr.transform.GetChild(1);
            void Unlock(NPCType type, int index, string name, string intro)
            {
                NPCUnLockGenius genius = Obj(type + "Npc_Genius", tree, typeof(NPCUnLockGenius)).GetComponent<NPCUnLockGenius>();
                genius.index = index;
                genius.type = type;
                genius.layer = GeniusLayer.Layer_1;
                genius.genius_name = Text(name);
                genius.genius_intro = Text(intro);
                Set(genius, "max_level", (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)3);
                Set(genius, "levelup_soul_num", new List<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt> { 10, 20, 30 });
                genius.parent_list = new List<Genius>();
                genius.child_list = new List<Genius>();
                mgr.sync_genius_list.Add(genius);
            }
            Unlock(NPCType.Weapon, 1, "Blacksmith's friend", "{0} of the smith's pedestals hold a weapon\\n{1} now");
            Unlock(NPCType.Treature, 2, "Thief's friend", "{0} of the thief's chests\\n{1} now");
            Unlock(NPCType.Potion, 3, "Alchemist's friend", "The alchemist is there\\n{1} now");
        }

        /// <summary>The weapon keeper at the hall's far back with his three pedestals, as many of
        /// them holding a first-level weapon as his talent's level says (none without it: then he
        /// and they are out of the hall).</summary>
        static void WeaponKeeper(Transform parent, Vector3 at)
        {
            GameObject go = NpcBody("npc_weaponKeeper", parent, at, 944);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines("Take one, friend.");
            WeaponNpcFunction keeper = go.AddComponent<WeaponNpcFunction>();
            keeper.m_firstMeetDialog = Lines("You helped me once. These are yours.");
            keeper.m_pedestal = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                GameObject stand = View(Obj("weapon_pedestal_" + i, parent), 945 + i);
                stand.transform.position = at + new Vector3(-2.5f * (i + 1), 0f, 0f);
                Obj("noumenon", stand.transform, typeof(SpriteRenderer));
                keeper.m_pedestal.Add(stand);
            }
        }

        /// <summary>The thief at the hall's far end with his two chests, as many of them there as his
        /// talent's level says.</summary>
        static void ItemsKeeper(Transform parent, Vector3 at)
        {
            GameObject go = NpcBody("npc_itemsKeeper", parent, at, 948);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines("Help yourself.");
            ItemsNpcFunction keeper = go.AddComponent<ItemsNpcFunction>();
            keeper.m_firstMeetDialog = Lines("I owe you. Open them.");
            keeper.m_chestList = new List<Chest>();
            for (int i = 0; i < 2; i++)
                keeper.m_chestList.Add(Chest(parent, at + new Vector3(-2.5f * (i + 1), 0f, 0f), 949 + i));
        }

        /// <summary>The alchemist at the hall's far end by her crucible: when her talent is learned,
        /// meeting her the first time makes the crucible throw out a potion for the hero.</summary>
        static void Alchemist(Transform parent, Vector3 at)
        {
            GameObject go = NpcBody("npc_alchemist", parent, at, 951);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines("Drink wisely.");
            AlchemistNpcFunction alchemist = go.AddComponent<AlchemistNpcFunction>();
            alchemist.m_firstMeetDialog = Lines("A brew for my saviour.");
            GameObject crucible = Obj("crucible", parent, typeof(SpriteRenderer));
            crucible.transform.position = at + new Vector3(-2f, 0f, 0f);
            alchemist.crucible = crucible;
        }

        /// <summary>What the tutorial holds past its gate: the mysterious man, who on a record's first
        /// run opens the gate on once every hero has a weapon.</summary>
        public static void TutorStage(GameStage stage)
        {
            Transform other = stage.transform.Find("entity/other");
            // Shut across the stage's depth.
            Gate gate = Play.ClosedGate("mystery_gate", other, new Vector3(46f, 0f, 0f), new Vector2(1f, 100f));

            GameObject go = NpcBody("MysteryMan", other, new Vector3(40f, 0f, 0f), 941);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines("Go on.");
            MisteryNpcFunction mystery = go.AddComponent<MisteryNpcFunction>();
            mystery.m_firstMeetDialog = Lines("Psst. Over here.");
            mystery.m_withoutWeaponDialog = Lines("Not without a weapon.");
            mystery.m_choiceDiaolog = Text("Shall I open the gate?");
            mystery.m_selectionDialog = Lines("Yes", "No");
            mystery.m_openDoorDialog = Text("There you go.");
            mystery.m_refuseDialog = Text("As you wish.");
            mystery.choiceObj = Engine.BuildAsset(() => Obj("DialogBoxSelection"));
            mystery.gate = gate;
        }

        /// <summary>A prisoner locked in a wooden cage: while it stands he does not notice the heroes
        /// and can't be talked to; a blow of a hero's weapon breaks it and frees him.</summary>
        static void CagedPrisoner(Transform parent, Vector3 at)
        {
            Transform group = Obj("caged_prisoner", parent).transform;
            group.position = at;
            GameObject cage = View(Obj("cage", group), 942);
            cage.transform.position = at;
            Obj("noumenon", cage.transform, typeof(SpriteRenderer), typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 2f);
            Obj("shadow", cage.transform, typeof(SpriteRenderer), typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 0.6f);
            // The range the blows land in.
            BoxCollider2D hit = Obj("hit", cage.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            hit.isTrigger = true;
            hit.size = new Vector2(1.5f, 2f);
            hit.gameObject.AddComponent<BreakableEntityCollideDetector>();
            BreakableEntity wood = cage.AddComponent<BreakableEntity>();
            wood.m_blood = 1;
            wood.break_effect_name = string.Empty;
            wood.m_breakFragmentList = new List<GameObject>();
            wood.m_beAttackedFragmentList = new List<GameObject>();
            CageCanBeAtk lock_ = cage.AddComponent<CageCanBeAtk>();

            GameObject prisoner = NpcBody("CagedPrisoner", group, at, 943);
            prisoner.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines("Thank you for freeing me!");
            prisoner.AddComponent<NpcFunction>();
            lock_.npc = prisoner.GetComponent<Solvenex.Npc>();
            lock_.npc.cage_obj = lock_;
        }

        /// <summary>A prisoner who says two lines (Npc, its plain function and the range it notices heroes in).</summary>
        static GameObject Talker(Transform parent, Vector3 at)
        {
            GameObject go = NpcBody("Prisoner", parent, at, 901);
            go.AddComponent<NpcFunction>();
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines("They locked me up too.", "The stairs are to the right.");
            return go;
        }

        /// <summary>The evil mage, who is only there once a record has finished a round: he asks
        /// whether the run should turn to nightmare.</summary>
        static GameObject EvilMage(Transform parent, Vector3 at)
        {
            GameObject go = NpcBody("EvilMage", parent, at, 903);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines();
            EvilMageNpcFunction mage = go.AddComponent<EvilMageNpcFunction>();
            mage.m_introDialog = Lines("So you came back.");
            mage.m_choiceDiaolog = Text("Do you want the nightmare?");
            mage.m_selectionDialog = Lines("Nightmare", "Normal");
            mage.m_nightmareDialog = Text("Then suffer.");
            mage.m_refuseDialog = Text("Coward.");
            mage.choiceObj = Engine.BuildAsset(() => Obj("DialogBoxSelection"));
            return go;
        }

        /// <summary>The cat merchant: for a price that grows with each purchase he throws out
        /// something of his (here always gear).</summary>
        static GameObject CatMerchant(Transform parent, Vector3 at)
        {
            GameObject go = NpcBody("CatMerchant", parent, at, 940);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines();
            CattinessMerchantNpcFunction cat = go.AddComponent<CattinessMerchantNpcFunction>();
            Trader(cat);
            cat.m_itemPriceList = new List<int> { 10, 20, 30 };
            cat.itemKindPrice = 5;
            cat.drop_potion_prob = cat.drop_supply_prob = cat.drop_passive_common_prob = cat.drop_passive_treature_prob = cat.drop_active_props_prob = 0;
            cat.drop_equip_prob = 100;
            return go;
        }

        /// <summary>The mysterious smith: sells a weapon, dearer with each one.</summary>
        static GameObject Smith(Transform parent, Vector3 at)
        {
            GameObject go = NpcBody("Smith", parent, at, 905);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines();
            Trader(go.AddComponent<MysteriousSmithNpcFunction>());
            return go;
        }

        /// <summary>The enchanter: for a price from his list (the next one each time) he puts an
        /// enchantment on the hero's weapon.</summary>
        static GameObject Enchanter(Transform parent, Vector3 at)
        {
            GameObject go = NpcBody("Enchanter", parent, at, 906);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines();
            EquipEnchantingNpcFuntion enchanter = go.AddComponent<EquipEnchantingNpcFuntion>();
            Trader(enchanter);
            enchanter.m_enchantDiaolog = Text("Shall I enchant your weapon?");
            enchanter.m_enchantEndDialog = Text("It is done.");
            enchanter.m_priceList = new List<int> { 15, 30 };
            return go;
        }

        /// <summary>The guard, there in the second round: meeting him heals a hero up to half his HP
        /// and he throws out two supplies (food); his active props are left out (none is built).</summary>
        static GameObject Guard(Transform parent, Vector3 at)
        {
            GameObject go = NpcBody("Guard", parent, at, 907);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines("Stay safe.");
            GuardNpcFunction guard = go.AddComponent<GuardNpcFunction>();
            guard.m_firstMeetDialog = Lines("You look hurt. Let me help.");
            guard.supply_num = 2;
            guard.act_props_num = 0;
            return go;
        }

        /// <summary>A passer-by: he asks for a healing potion or 10 gold (or nothing), and gives gear back.</summary>
        static GameObject Passerby(Transform parent, Vector3 at)
        {
            GameObject go = NpcBody("Passerby", parent, at, 908);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines("Safe travels.");
            PasserbyNpcFunction passer = go.AddComponent<PasserbyNpcFunction>();
            passer.m_firstMeetDialog = Lines("Hello there.");
            passer.m_choiceDiaolog = Lines("Could you spare me a{0}?", "Could you spare me {0} gold?");
            passer.m_withoutItemDialog = Lines("You have no{0}.", "You don't have {0} gold.");
            passer.m_selectionDialog = Lines("Give", "No");
            passer.m_giveItemDialog = Lines("Thank you! Take this.");
            passer.m_AskedItemEndDialog = Text("Thank you.");
            passer.m_refuseDialog = Text("Never mind.");
            passer.choiceObj = Engine.BuildAsset(() => Obj("DialogBoxSelection"));
            passer.askedItemList = new List<Item> { Resources.Load<GameObject>("Lesser_Healing_Potion").GetComponent<Item>() };
            passer.askedMoneyValue = 10;
            passer.drop_potion_prob = passer.drop_active_props_prob = passer.drop_passive_common_prob = passer.drop_passive_treature_prob = 0;
            passer.drop_equip_prob = 100;
            return go;
        }

        /// <summary>The defeated paladin, there in the second round, who tells of his defeat.</summary>
        static GameObject DefeatedPaladin(Transform parent, Vector3 at)
        {
            GameObject go = NpcBody("DefeatedPaladin", parent, at, 909);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines("Go on without me.");
            go.AddComponent<DefeatedPaladinNpcFunction>().m_firstMeetDialog = Lines("The duke's men beat me.");
            return go;
        }

        /// <summary>A trader's lines (a greeting, the offer and its two answers, the sale, the refusal,
        /// too little money) and the choice box it asks in.</summary>
        static void Trader(NpcFunction trader)
        {
            Set(trader, "m_firstMeetDialog", Lines("Welcome, stranger."));
            Set(trader, "m_selectionDialog", Lines("Yes", "No"));
            if (!(trader is EquipEnchantingNpcFuntion))
            {
                Set(trader, "m_choiceDiaolog", Text("Want to buy something?"));
                Set(trader, "m_buyItemDialog", Lines("Here you go."));
            }
            Set(trader, "m_refuseDialog", Text("Maybe next time."));
            Set(trader, "m_notEnoughMoneyDialog", Text("You can't pay for it."));
            Set(trader, "choiceObj", Engine.BuildAsset(() => Obj("DialogBoxSelection")));
        }

        /// <summary>The two-choice box an NPC's question is answered in.</summary>
        static GameObject DialogBoxSelection()
        {
            DialogBoxSelection box = Obj("DialogBoxSelection", null, typeof(RectTransform), typeof(DialogBoxSelection)).GetComponent<DialogBoxSelection>();
            box.menu_list = new List<UnityEngine.UI.Image>();
            box.bg_image = new List<UnityEngine.UI.Image>();
            for (int i = 0; i < 2; i++)
            {
                GameObject option = Obj("select_" + i, box.transform, typeof(UnityEngine.UI.Image));
                box.menu_list.Add(option.GetComponent<UnityEngine.UI.Image>());
                box.bg_image.Add(Obj("bg", option.transform, typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>());
                Obj("select_text", option.transform, typeof(TMPro.TextMeshProUGUI));
            }
            box.keyTips = Prefabs.KeyTips("KeyTips", box.transform, InputController.KeyType.PickUp);
            return box.gameObject;
        }

        /// <summary>An NPC: its body, shadow and the spot over its head its dialog box is shown at, its
        /// body and the trigger range it notices heroes in.</summary>
        internal static GameObject NpcBody(string name, Transform parent, Vector3 at, int viewID)
        {
            GameObject go = View(Obj(name, parent), viewID);
            go.transform.position = at;
            go.AddComponent<Rigidbody2D>().gravityScale = 0;
            Transform noumenon = Obj("noumenon", go.transform, typeof(BoxCollider2D), typeof(SpriteRenderer)).transform;
            Obj("dialogBox", noumenon, typeof(SpriteRenderer)).transform.localPosition = new Vector3(0, 1.5f, 0);
            Obj("shadow", go.transform, typeof(BoxCollider2D));
            BoxCollider2D range = Obj("detection", go.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            range.isTrigger = true;
            range.size = new Vector2(2f, 3f);
            range.gameObject.AddComponent<NpcCollideDetector>();
            Anim(go, "idle", "move", "run", "talking", "afraid");
            go.AddComponent<NpcAnim>();
            go.AddComponent<Entity>();
            go.AddComponent<Solvenex.Npc>().Name = name;
            return go;
        }

        /// <summary>A chest that drops coins: closed, opening and opened looks, and the range a hero
        /// opens it from.</summary>
        static Chest Chest(Transform parent, Vector3 at, int viewID = 902)
        {
            GameObject go = View(Obj("chest", parent), viewID);
            go.transform.position = at;
            Obj("noumenon", go.transform, typeof(BoxCollider2D), typeof(SpriteRenderer));
            Obj("shadow", go.transform, typeof(BoxCollider2D));
            BoxCollider2D range = Obj("chest_collide", go.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            range.isTrigger = true;
            range.size = new Vector2(1f, 3f);
            range.gameObject.AddComponent<SceneItemCollideDetector>();
            Anim(go, "closed", "open", "opened");
            Chest chest = go.AddComponent<Chest>();
            chest.itemName = Text("Chest");
            chest.itemIntro = Text("A wooden chest.");
            chest.chestType = ChestType.Basis;
            chest.coin_num = 30;
            return chest;
        }

        /// <summary>A scene machine a hero uses with the confirm key: its body, shadow and the range
        /// it is used from.</summary>
        static GameObject Machine(string name, Transform parent, Vector3 at, int viewID)
        {
            GameObject go = View(Obj(name, parent), viewID);
            go.transform.position = at;
            Obj("noumenon", go.transform, typeof(BoxCollider2D), typeof(SpriteRenderer));
            Obj("shadow", go.transform, typeof(BoxCollider2D));
            BoxCollider2D range = Obj("collide", go.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            range.isTrigger = true;
            range.size = new Vector2(1f, 3f);
            range.gameObject.AddComponent<SceneItemCollideDetector>();
            return go;
        }

        /// <summary>The blood altar: 50 HP for 2 attack, once; with less HP the hero says he can't.</summary>
        static Altar Altar(Transform parent, Vector3 at)
        {
            Altar altar = Machine("Altar", parent, at, 920).AddComponent<Altar>();
            altar.alterType = Solvenex.Altar.AltarType.HpToAtk;
            altar.itemName = Text("Blood altar");
            altar.itemIntro = Text("{0} HP for {1} attack");
            altar.cannot_use_dialog = Text("I would die.");
            altar.use_effect_prefab = Engine.BuildAsset(() => Obj("altar_used", null, typeof(SpriteRenderer)));
            return altar;
        }

        /// <summary>The face-change machine: for its price the hero gets a new look.</summary>
        static FacialMachine FacialMachine(Transform parent, Vector3 at)
        {
            FacialMachine machine = Machine("FacialMachine", parent, at, 921).AddComponent<FacialMachine>();
            machine.price = 5;
            machine.itemName = Text("Face-change machine");
            machine.itemIntro = Text("A new face for ${0}");
            return machine;
        }

        /// <summary>The one-armed bandit: a spin costs 4 on the first level; here a win always pays back
        /// twice the price in coins. Its three reels each show ten pictures.</summary>
        static OneArmBandit Bandit(Transform parent, Vector3 at)
        {
            GameObject go = Machine("OneArmBandit", parent, at, 922);
            Anim(go, "idle", "rolling", "open_mouth", "close_mouth");
            MonsterData data = go.AddComponent<MonsterData>();
            data.Name = data.Manual_Name = "OneArmBandit";
            Transform reels = Obj("reels", go.transform).transform;
            var bars = new List<RollingBar>();
            for (int i = 0; i < 3; i++)
            {
                RollingBar bar = Obj("bar_" + i, reels, typeof(RollingBar)).GetComponent<RollingBar>();
                bar.item_sprite_list = new List<Sprite>();
                for (int p = 0; p < 10; p++)
                    bar.item_sprite_list.Add(Resources.Load<Sprite>("Bandit/picture_" + p));
                bar.obj_list = new List<SpriteRenderer>();
                for (int k = 0; k < 3; k++)
                {
                    SpriteRenderer cell = Obj("cell_" + k, bar.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                    cell.transform.localPosition = new Vector3(0, (k - 1) * bar.itemSize, 0);
                    bar.obj_list.Add(cell);
                }
                bars.Add(bar);
            }
            OneArmBandit bandit = go.AddComponent<OneArmBandit>();
            bandit.rollingBarList = bars;
            bandit.itemName = Text("One-armed bandit");
            bandit.itemIntro = Text("A spin for ${0}");
            bandit.money_reback_rate = new List<float> { 2f };
            bandit.had_award_prob = 100;
            bandit.drop_money_prob = 100;
            bandit.drop_potion_prob = bandit.drop_weapon_prob = bandit.drop_armor_prob = bandit.drop_punish_prob = bandit.drop_act_props_prob = bandit.drop_item_prob = bandit.drop_supply_prob = bandit.drop_cthulhu_prob = 0;
            return bandit;
        }

        /// <summary>Rewards on pedestals, free to take: the award pedestal's (gear, drawn by its seed),
        /// the boss pedestal's (one of its list: an iron sword) and the one that grows an armour.</summary>
        static void Pedestals(Transform parent)
        {
            GameObject award = View(Obj("PedestalForAward", parent), 930);
            award.transform.position = new Vector3(-8f, UpperHall, 0f);
            Obj("noumenon", award.transform, typeof(SpriteRenderer));
            Anim(award, "idle", "fall");
            PedestalForAward forAward = award.AddComponent<PedestalForAward>();
            forAward.equip_weight = 100;
            forAward.itemName = Text("Pedestal");
            forAward.itemIntro = Text("");

            GameObject boss = View(Obj("PedestalForBoss", parent), 931);
            boss.transform.position = new Vector3(-12f, UpperHall, 0f);
            Obj("noumenon", boss.transform, typeof(SpriteRenderer));
            Anim(boss, "idle", "fall");
            PedestalForBoss forBoss = boss.AddComponent<PedestalForBoss>();
            Set(forBoss, "itemList", new List<string> { "Iron_Sword" });
            forBoss.itemName = Text("Pedestal");
            forBoss.itemIntro = Text("");

            GameObject born = Obj("PedestalItemBorn", parent);
            born.transform.position = new Vector3(-16f, UpperHall, 0f);
            PedestalItemBorn itemBorn = born.AddComponent<PedestalItemBorn>();
            itemBorn.pickup_transform = Obj("pickup", born.transform).transform;
            itemBorn.itemType = PedestalItemBorn.PedestalItemType.Armor;
        }

        /// <summary>The shop: four stands under "shop", which its manager finds by that name; every
        /// stand sells gear.</summary>
        static void Shop(Transform parent, Vector3 at)
        {
            GameObject shop = Obj("shop", parent);
            shop.transform.position = at;
            shop.AddComponent<ShopItemMgr>();
            for (int i = 0; i < 4; i++)
            {
                GameObject stand = View(Obj("ShopItemPedestal", shop.transform), 910 + i);
                stand.transform.position = at + new Vector3(-3f * i, 0f, 0f);
                // The goods stand on its top.
                Obj("noumenon", stand.transform, typeof(SpriteRenderer));
                ShopItemPedestal pedestal = stand.AddComponent<ShopItemPedestal>();
                pedestal.priceText = Obj("price", stand.transform).AddComponent<TextMesh>();
                pedestal.Potion_prob = 0;
                pedestal.equip_prob = 100;
                pedestal.props_prob = 0;
                pedestal.supply_prob = 0;
                pedestal.act_props_prob = 0;
            }
        }

    }
}
