using System.Collections.Generic;
using Solvenex;
using UnityEngine;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// What a run is played with: the monsters of the stages, as their prefabs hold them, and where
    /// the stages place them.
    /// </summary>
    public static class Play
    {
        public static void Register()
        {
            Resources.Register("Slime", Slime);
            Resources.Register("UI/DamageValue", DamageValue);
            Resources.Register("Lesser_Healing_Potion", HealingPotion);
            Resources.Register("Broad_Sword", BroadSword);
            Resources.Register("Frost_Blade", () => Prefabs.Equip("Frost_Blade", Equipment.EquipType.WEAPON, Equipment.EquipCategory.SINGLE_HANDED_MELEE));
            Resources.Register("War_Axe", () => Prefabs.Equip("War_Axe", Equipment.EquipType.WEAPON, Equipment.EquipCategory.SINGLE_HANDED_MELEE));
            Resources.Register("goldChest", GoldChest);
            Resources.Register("Ferity_Potion", FerityPotion);
            Resources.Register("Character_Dog", Dog);
            Resources.Register("DemonicPact", DemonicPact);
            Resources.Register("Character_Demon", Demon);
            Resources.Register("spider_tumour_grume", TumourSpider);
            Resources.Register("Character_Cocoon", Cocoon);
            Resources.Register("Goblin_Soldier", () => Goblin("Goblin_Soldier", typeof(AI_Goblin)));
            Resources.Register("Goblin_Shooter", () => Goblin("Goblin_Shooter", typeof(AI_Goblin_Shooter)));
            Resources.Register("Goblin_Berserker", () => Goblin("Goblin_Berserker", typeof(AI_Goblin_Berserker)));
            Resources.Register("UnlockAnim", UnlockAnim);
            Resources.Register("UI/Game/BossStatus", BossStatus);
            foreach (Supply.SupplyType type in new[] { Supply.SupplyType.Apple, Supply.SupplyType.Banana, Supply.SupplyType.Chicken, Supply.SupplyType.Dumpling })
                Resources.Register(type.ToString(), () => Food(type));
            Resources.Register(Props.ActiveCategory.HunterTrap.ToString(), HunterTrap);
            Resources.Register("GateKey", GateKey);
            // The coin a hero picks up rises over its head, then flies to its purse on the status panel.
            Resources.Register("UI/Game/money", () => Obj("money", null, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(GetMoneyAnim)));
            Resources.Register("UI/Game/money_fly", () => Obj("money_fly", null, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(GetMoneyFlyAnim)));
        }

        /// <summary>The hero's clips of using a bag item: drinking a potion, setting off an active prop
        /// (or a trap): the item takes effect midway, then the hero stands again; of praying over a
        /// fallen teammate; of raising the shield.</summary>
        public static IEnumerable<AnimationClip> HeroClips()
        {
            foreach (string state in new[] { "drinkPotion", "activeItem", "trapped" })
            {
                AnimationClip clip = new AnimationClip { name = state, length = 0.6f };
                clip.AddEvent(new AnimationEvent { functionName = "UseItem", time = 0.3f });
                yield return clip;
            }
            // Praying over a fallen teammate lasts as long as the revive bar's run (5 s).
            yield return new AnimationClip { name = "pray", length = 5f };
            // The weapon's skill: the weapon's own clip takes the place of this one.
            yield return new AnimationClip { name = "skill", length = 0.5f };
            // The special action of a one-handed sword: the shield goes up and stays up while the key
            // is held (the hero's code sends it back to idle when the key is let go).
            yield return new AnimationClip { name = "specialAction", length = 0.5f };
        }

        /// <summary>The weapons of the drop tables a run adds: the DLC stages' blade, which drops with the
        /// level-2 weapons only where the DLC may be played; the Goblin King's war axe, locked until
        /// he is killed, then among the level-1 weapons; and the start stage's broad sword, locked so
        /// that it does not drop, which the game makes again by its name as a hero's saved weapon (a
        /// continue, a reconnect).</summary>
        public static void Gear(EquipmentMgr mgr)
        {
            EquipmentInfo Weapon(string name, StageLevel level, StageType type, bool isCanDrop) => new EquipmentInfo
            {
                itemName = name, typeIndex = name, isCanDrop = isCanDrop, icon_name = name,
                itemNameForShow = Build.Text(name.Replace('_', ' ')), intro = Build.Text(name.Replace('_', ' ')), manual_intor = Build.Text(name.Replace('_', ' ')),
                dropConditions = new DropConditions { stageLevel = level, stageType = type },
                type = Equipment.EquipType.WEAPON, category = Equipment.EquipCategory.SINGLE_HANDED_MELEE,
            };
            mgr.weapons.Add(Weapon("Frost_Blade", StageLevel.level_2, StageType.DLC, true));
            mgr.weapons.Add(Weapon("War_Axe", StageLevel.level_1, StageType.Normal, false));
            mgr.weapons.Add(Weapon("Broad_Sword", StageLevel.level_1, StageType.Normal, false));
        }

        /// <summary>The boss parts of the game UI: the boss's intro and painting, whose clip ends the
        /// entrance (PaintingEnd).</summary>
        public static void BossUI(GameObject bossUI)
        {
            BossUICtrl ctrl = bossUI.GetComponent<BossUICtrl>();
            ctrl.boss_intro = Obj("boss_intro", bossUI.transform, typeof(RectTransform), typeof(UnityEngine.UI.Image)).GetComponent<RectTransform>();
            ctrl.boss_painting = Obj("boss_painting", bossUI.transform, typeof(RectTransform), typeof(UnityEngine.UI.Image)).GetComponent<RectTransform>();
            Anim(bossUI, "default", "actived:2@PaintingEnd");
            // The tip that the entrance may be skipped, with the key that skips it.
            Transform skip = bossUI.transform.Find("SkipTips");
            Obj("tips_text", skip, typeof(TMPro.TextMeshProUGUI));
            KeySpriteUI key = Obj("key", skip, typeof(KeySpriteUI)).GetComponent<KeySpriteUI>();
            key.key_image = key.gameObject.AddComponent<UnityEngine.UI.Image>();
            Obj("key_name", key.transform, typeof(TMPro.TextMeshProUGUI));
            skip.GetComponent<AnimSkip>().key_obj = key.transform;
        }

        /// <summary>The boss's status: its life bar, its portrait and the line it shouts when it changes.</summary>
        static GameObject BossStatus()
        {
            GameObject go = Obj("BossStatus", null, typeof(RectTransform), typeof(BossStatusUI));
            BossStatusUI status = go.GetComponent<BossStatusUI>();
            status.hpBar_list = new List<UnityEngine.UI.Image> { Obj("hp_bar", go.transform, typeof(RectTransform), typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>() };
            status.head_portrait = Obj("head_portrait", go.transform, typeof(RectTransform), typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
            Obj("dialog", Obj("dialog_bg", go.transform, typeof(RectTransform)).transform, typeof(RectTransform), typeof(UnityEngine.UI.Image)).SetActive(true);
            status.change_stage_dialog = new List<Sprite> { Resources.Load<Sprite>("UI/Boss/dialog") };
            return go;
        }

        /// <summary>The reward chest a boss drops: it waits out of view until the boss falls.</summary>
        static GameObject GoldChest()
        {
            GameObject chest = Obj("goldChest", null, typeof(PhotonView), typeof(Rigidbody2D));
            chest.GetComponent<Rigidbody2D>().gravityScale = 0;
            Obj("noumenon", chest.transform, typeof(SpriteRenderer));
            Obj("shadow", chest.transform, typeof(BoxCollider2D));
            Obj("chest_collide", chest.transform, typeof(BoxCollider2D), typeof(SceneItemCollideDetector)).GetComponent<BoxCollider2D>().isTrigger = true;
            Anim(chest, "idle", "fall:0.5>idle", "open", "opened");
            Chest box = chest.AddComponent<Chest>();
            box.itemName = Build.Text("Gold Chest");
            box.itemIntro = Build.Text("The boss's treasure.");
            return chest;
        }

        /// <summary>The "unlocked" show: the icons of the items a first kill unlocked.</summary>
        static GameObject UnlockAnim()
        {
            GameObject go = Obj("UnlockAnim");
            Anim(go, "unlock:3@AnimEnd");
            UnLockItemEvent show = go.AddComponent<UnLockItemEvent>();
            show.icon_list = new List<SpriteRenderer>();
            for (int i = 0; i < 3; i++)
                show.icon_list.Add(Obj("icon_" + i, go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            return go;
        }

        /// <summary>The broad sword: a one-handed sword with a skill, a whirling cut (the skill key) that
        /// strikes three times as hard as the first attack and then takes 10 seconds to come back.</summary>
        static GameObject BroadSword()
        {
            GameObject go = Prefabs.Equip("Broad_Sword", Equipment.EquipType.WEAPON, Equipment.EquipCategory.SINGLE_HANDED_MELEE);
            Equipment sword = go.GetComponent<Equipment>();
            sword.skill = "Whirlwind";
            AnimationClip clip = new AnimationClip { name = "Broad_Sword_skill", length = 0.6f };
            clip.AddEvent(new AnimationEvent { functionName = "HeroDoAction", stringParameter = "skill", time = 0.2f });
            clip.AddEvent(new AnimationEvent { functionName = "hadUsedSkill", time = 0.2f });
            clip.SetCurve("noumenon/damageObject", typeof(BoxCollider2D), "m_Enabled", Switch(0.2f, 0.4f));
            ActionInfo skill = go.AddComponent<ActionInfo>();
            skill.anim_clip = clip;
            skill.anim_clip_name = "skill";
            skill.damage_size = new Vector2(2f, 1f);
            skill.skillName = Build.Text("Whirlwind");
            skill.icon = Resources.Load<Sprite>("Actions/Whirlwind");
            skill.Damage = 30f;
            skill.Damage_Factor = 1f;
            skill.chargeType = ActionInfo.ChargeType.Time;
            skill.CD_Base = 10f;
            return go;
        }

        /// <summary>The actions of a hero whose hand is empty (HeroBase.EmptyHand): the hero's animator,
        /// and punches.</summary>
        public static void EmptyHand(Transform actionMgr)
        {
            CategoryInfo fist = Obj("EMPTY_HAND", actionMgr, typeof(CategoryInfo)).GetComponent<CategoryInfo>();
            fist.ovrdCtrl = new AnimatorOverrideController(Prefabs.HeroController()) { name = "EMPTY_HAND" };
            ActionInfo punch = Obj("attackA", fist.transform, typeof(ActionInfo)).GetComponent<ActionInfo>();
            punch.anim_clip_name = "attackA";
            punch.damage_size = new Vector2(1f, 1f);
            punch.skillName = Build.Text("Punch");
            punch.icon = Resources.Load<Sprite>("Actions/punch");
            punch.Damage = 5f;
            punch.Damage_Factor = 1f;
        }

        /// <summary>The start stage's way out, at the right of the hall, a trigger the heroes walk into; a
        /// potion and a sword in the first room; and a slime in the hall.</summary>
        public static void StartStage(GameStage stage)
        {
            // The stage's floor reaches up to the hall (monsters outside the floor are removed).
            stage.up_ground_y = 16f;
            stage.exit_ways.Add(Way("exit_way", stage.transform, DIR.RIGHT, new Vector3(24f, 12f, 0f)));
            // At the top of the hall, the gate to the endless DLC layer: it opens when the hall's
            // monsters are all dead, if the DLC may be played.
            // Its way lies along the top of the hall, where a hero walks up into it (not across the
            // hall's depth, where the heroes fight).
            StageWay dlcWay = Way("dlc_way", stage.transform, DIR.UP, new Vector3(16f, 16f, 0f), new Vector2(2f, 1f));
            dlcWay.isToDLCLayer = true;
            stage.exit_ways.Add(dlcWay);
            Gate dlcGate = ClosedGate("dlc_gate", stage.transform, new Vector3(16f, 16f, 0f), new Vector2(2f, 1f));
            dlcGate.stageWay = dlcWay;
            dlcGate.gameObject.AddComponent<GateOpenWhenEnemiesOver>();
            // A potion on the floor of the first room, left of the spawn points.
            GameObject potion = Placed("Lesser_Healing_Potion", new Vector3(-3f, 0f, 0f), 961);
            potion.transform.SetParent(stage.transform.Find("entity/item"), true);
            // A ferity potion on the floor of the first room, below the healing potion.
            GameObject ferity = Placed("Ferity_Potion", new Vector3(-3f, -2f, 0f), 962);
            ferity.transform.SetParent(stage.transform.Find("entity/item"), true);
            // The demonic pact on the floor of the first room, above the healing potion.
            GameObject pact = Placed("DemonicPact", new Vector3(-3f, 2f, 0f), 963);
            pact.transform.SetParent(stage.transform.Find("entity/item"), true);
            // A sword on the floor of the first room, below the spawn points.
            GameObject sword = Placed("Broad_Sword", new Vector3(2f, -2f, 0f), 964);
            sword.transform.SetParent(stage.transform.Find("entity/item"), true);
            // A slime in the hall.
            stage.StartCoroutine(Spawn("Slime", new Vector3(16f, 12f, 0f)));
        }

        /// <summary>A monster made as the game makes what a stage spawns (NormalSceneBornChest): by the master, with a network
        /// instantiation, a second into the stage once every client has loaded it, so every client has it and its death
        /// (DestorySelf: the owner's PhotonNetwork.Destroy) removes it on every client. It goes into the monster layer
        /// itself (Monster.born).</summary>
        static System.Collections.IEnumerator Spawn(string prefab, Vector3 pos)
        {
            yield return new WaitForSeconds(1f);
            while (!DDSystem.Instance.stageCtrl.isEveryClientsLoadSceneOver)
                yield return null;
            if (PhotonNetwork.isMasterClient)
                PhotonNetwork.Instantiate(prefab, pos, Quaternion.identity, 0);
        }

        /// <summary>A prefab placed in the stage as a scene object: every client of a room has it, with the same view id,
        /// and the master drives it.</summary>
        static GameObject Placed(string prefab, Vector3 pos, int viewID)
        {
            GameObject go = Object.Instantiate(Resources.Load<GameObject>(prefab), pos, Quaternion.identity);
            go.name = prefab;
            go.GetComponent<PhotonView>().viewID = viewID;
            return go;
        }

        /// <summary>The hall's way out, at its right past the enchanter: the game sends it to the next
        /// stage it picks (the level's boss once its normal stages are played).</summary>
        public static void Hall(GameStage stage)
        {
            stage.exit_ways.Add(Way("exit_way", stage.transform, DIR.RIGHT, new Vector3(24f, 0f, 0f)));
        }

        /// <summary>A shut gate at pos: its clips (the opening ends in HasOpened, which lets the heroes on) and the
        /// collider it blocks them with while shut (`moveCollider`, a wall once the gate has stood two seconds), of
        /// the given size; a trigger, as the movers' MoveCollideDetector stops them at the triggers it meets.</summary>
        internal static Gate ClosedGate(string name, Transform parent, Vector3 pos, Vector2 size)
        {
            GameObject go = Obj(name, parent);
            go.transform.position = pos;
            Anim(go, "closed", "open>opened@HasOpened", "opened", "close>closed");
            Gate gate = go.AddComponent<Gate>();
            gate.gateType = Gate.GateType.Closed;
            gate.move_collide = Obj("moveCollider", go.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            gate.move_collide.tag = "move_collider";
            gate.move_collide.isTrigger = true;
            gate.move_collide.size = size;
            return gate;
        }

        /// <summary>A way between stages: a trigger at pos, across the whole depth of the stage unless
        /// a size is given.</summary>
        static StageWay Way(string name, Transform parent, DIR dir, Vector3 pos, Vector2? size = null)
        {
            GameObject go = Obj(name, parent);
            go.transform.position = pos;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = size ?? new Vector2(2f, 100f);
            StageWay way = go.AddComponent<StageWay>();
            way.inputToMove = dir;
            return way;
        }

        /// <summary>The run's parts of the game UI: the potion tips. The game UI is kept from stage to stage (the next scene's objects
        /// use it as they wake; a menu's UI root replaces it).</summary>
        public static void GameUI(Transform game)
        {
            game.parent.gameObject.AddComponent<DontDestroyChangedScene>();
            Transform potionTips = Obj("PotionTipsMgr", game, typeof(RectTransform), typeof(PotionTipsMgr)).transform;
            for (int i = 0; i < 2; i++)
                Text("tips_text", Obj("PotionTipsBox_" + i, potionTips, typeof(RectTransform), typeof(PotionTipsBox)).transform);
            Transform edge = Obj("BloodEdg", game, typeof(RectTransform), typeof(BloodEdg)).transform;
            Obj("edg", edge, typeof(RectTransform), typeof(UnityEngine.UI.Image));
        }

        static TMPro.TextMeshProUGUI Text(string name, Transform parent) => Obj(name, parent).AddComponent<TMPro.TextMeshProUGUI>();

        /// <summary>The potions besides the healing one: the ferity potion (its kind unknown until drunk).</summary>
        public static void Potions(PotionMgr mgr)
        {
            mgr.potion_prefab_list.Add(new PotionInfo
            {
                itemName = "Ferity_Potion", typeIndex = "Ferity_Potion", isCanDrop = true, icon_name = "Ferity_Potion",
                itemNameForShow = Build.Text("Ferity Potion"), intro = Build.Text("Ferity Potion"),
                dropConditions = new DropConditions { stageLevel = StageLevel.level_1, stageType = StageType.Normal },
                type = Potion.PotionType.Ferity_Potion,
            });
        }

        /// <summary>The forms a hero takes (the names PhotonNetwork.Instantiate makes them by): the werewolf, the dog, the demon and the cocoon.</summary>
        public static void InNetwork(PrefabsInNetwork inNet)
        {
            inNet.character_werewolf_prefab_name = "Character_Werewolf";
            inNet.character_dog_prefab_name = "Character_Dog";
            inNet.character_demon_prefab_name = "Character_Demon";
            inNet.character_cocoon_prefab_name = "Character_Cocoon";
        }

        /// <summary>An item lying in the stage: its view, body, sprite and the shadow a hero stands on to
        /// pick it up with the key.</summary>
        internal static GameObject LyingItem(string name)
        {
            GameObject go = Obj(name, null, typeof(PhotonView), typeof(Rigidbody2D));
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            Obj("noumenon", go.transform, typeof(SpriteRenderer));
            Obj("shadow", go.transform, typeof(BoxCollider2D), typeof(ItemCollideConfirmPickup)).GetComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<DropEntity>();
            return go;
        }

        /// <summary>A ferity potion: drunk, the hero turns into a werewolf (85 in 100), else into a dog,
        /// and says so in that form.</summary>
        static GameObject FerityPotion()
        {
            FerityPotion potion = LyingPotion<FerityPotion>(Potion.PotionType.Ferity_Potion, "Ferity Potion", "Wakes the beast within.",
                "A strange potion.", "(wolf)Awooo!/(dog)Woof!", "Ferity");   // the wolf's line, then the dog's, each after its form's name
            potion.effectName = string.Empty;
            return potion.gameObject;
        }

        /// <summary>A potion lying in the stage, picked up by key: its kind, icon and texts.</summary>
        static T LyingPotion<T>(Potion.PotionType type, string shown, string intro, string pickup, string use, string tips) where T : Potion
        {
            T potion = LyingItem(type.ToString()).AddComponent<T>();
            potion.itemName = type.ToString();
            potion.icon = Resources.Load<Sprite>("Potions/" + type);
            potion.type = type;
            potion.drink_audio = string.Empty;
            potion.itemNameForShow = Build.Text(shown);
            potion.intro = Build.Text(intro);
            potion.pickupDialog = Build.Text(pickup);
            potion.useDialog = Build.Text(use);
            potion.drink_tips = Build.Text(tips);
            potion.resist_drink_tips = Build.Text("Resisted");
            return potion;
        }

        /// <summary>A beast form's body: its view, body (with its sprite) and shadow, and the animator
        /// with the form's states.</summary>
        static GameObject Beast(string name, params string[] states)
        {
            GameObject go = Obj(name, null, typeof(PhotonView), typeof(Rigidbody2D));
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            Transform noumenon = Obj("noumenon", go.transform, typeof(BoxCollider2D)).transform;
            Obj("body", noumenon, typeof(SpriteRenderer));
            Obj("shadow", go.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().isTrigger = true;
            Anim(go, states);
            return go;
        }

        /// <summary>The dog a hero turns into for a while (halved for heroes): it runs about and barks.</summary>
        static GameObject Dog()
        {
            GameObject go = Beast("Character_Dog", "idle", "move", "jump", "shout>idle", "beAttacked:0.3>idle", "beKnockedDown:0.6>idle", "die");
            BecomeAnimalCtrl ctrl = go.AddComponent<BecomeAnimalCtrl>();
            ctrl.duration = 20f;
            ctrl.shout_intercal = 3f;
            ctrl.animal_move_speed = 4f;
            CharacterAnimal dog = go.AddComponent<CharacterAnimal>();
            dog.animType = CharaAnimType.CharaDog;
            dog.pickUpDialog = Build.Text("Woof?");
            return go;
        }

        /// <summary>The demonic pact lying in the stage, a treasure picked up by key: when its owner dies,
        /// the owner rises again as a demon (at full life).</summary>
        static GameObject DemonicPact()
        {
            GameObject go = LyingItem("DemonicPact");
            Props props = go.AddComponent<Props>();
            props.itemName = "DemonicPact";
            props.index_str = "DemonicPact";
            props.props_type = Props.PropsType.Passive;
            props.passive_type = Props.PassiveType.Treasure;
            props.treasure_category = Props.TreasureCategory.DemonicPact;
            props.icon = Resources.Load<Sprite>("Props/DemonicPact");
            props.itemNameForShow = Build.Text("Demonic Pact");
            props.intro = Build.Text("Die, and rise again as a demon.");
            props.pickupDialog = Build.Text("A pact signed in blood.");
            go.AddComponent<DemonicPact>();
            return go;
        }

        /// <summary>The hunter's trap, an active prop lying in the stage: picked up by key, set from the bag with
        /// the hero's trap clip, and dropped back on the floor.</summary>
        static GameObject HunterTrap()
        {
            string name = Props.ActiveCategory.HunterTrap.ToString();
            GameObject go = LyingItem(name);
            Props props = go.AddComponent<Props>();
            props.itemName = name;
            props.index_str = name;
            props.props_type = Props.PropsType.Active;
            props.active_category = Props.ActiveCategory.HunterTrap;
            props.icon = Resources.Load<Sprite>("Props/" + name);
            props.itemNameForShow = Build.Text("Hunter Trap");
            props.intro = Build.Text("Hunter Trap");
            props.pickupDialog = Build.Text("A hunter's trap.");
            go.AddComponent<HunterTrap>().isNeedTrap = true;
            return go;
        }

        /// <summary>A gate key, which a monster's death may drop (KeyMgr): a hero whose feet touch it picks it up.</summary>
        static GameObject GateKey()
        {
            GameObject go = Obj("GateKey", null, typeof(PhotonView), typeof(Rigidbody2D));
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            Obj("noumenon", go.transform, typeof(SpriteRenderer));
            Obj("shadow", go.transform, typeof(BoxCollider2D), typeof(ItemCollidePickup)).GetComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<DropEntity>();
            GateKey key = go.AddComponent<GateKey>();
            key.itemName = "GateKey";
            key.icon = Resources.Load<Sprite>("Props/GateKey");
            key.itemNameForShow = Build.Text("Gate Key");
            key.intro = Build.Text("Gate Key");
            return go;
        }

        /// <summary>The demon a hero rises as for 15 seconds: the hero's keys move it and swing its claws,
        /// which strike what is before it with the hero's attack.</summary>
        static GameObject Demon()
        {
            GameObject go = Beast("Character_Demon", "idle", "move", "attack0>idle", "beAttackedA:0.3>idle", "die");
            Blows(go.GetComponent<Animator>(), "attack0");
            BoxCollider2D claws = Obj("damageObject", go.transform.Find("noumenon"), typeof(BoxCollider2D), typeof(DamageInfo)).GetComponent<BoxCollider2D>();
            claws.isTrigger = true;
            claws.enabled = false;
            claws.gameObject.tag = "mDamage_collider";
            go.AddComponent<CharacterDemon>().duration = 15f;
            return go;
        }

        /// <summary>The cocoon a tumour spider's blast wraps a hero in: turning left and right, more than
        /// ten times, breaks it; the tip over it shows the keys.</summary>
        static GameObject Cocoon()
        {
            GameObject go = Beast("Character_Cocoon", "idle", "turn_left:0.3>idle", "turn_right:0.3>idle", "break:0.5");
            go.AddComponent<CharacterCocoon>().tips_prefab = Engine.BuildAsset(() => Obj("CocoonTips", null, typeof(SpriteRenderer)));
            return go;
        }

        /// <summary>The spider cave's stage: a tumour spider right of where the heroes come in.</summary>
        public static void CaveStage(GameStage stage)
        {
            GameObject spider = PhotonNetwork.Instantiate("spider_tumour_grume", new Vector3(8f, 0f, 0f), Quaternion.identity, 0);
            spider.name = "spider_tumour_grume";
            spider.transform.SetParent(stage.transform.Find("entity/monster"), true);
            spider.GetComponent<Animator>().Play("idle");
        }

        /// <summary>A tumour spider: it runs at the nearest hero, swells for two seconds and bursts
        /// (attack0), its blast wide around it; the burst ends it (Monster.MonsterDie, with its drops).</summary>
        static GameObject TumourSpider()
        {
            GameObject go = Obj("spider_tumour_grume", null, typeof(PhotonView), typeof(Rigidbody2D));
            MonsterBody(go, "Spider_TumourGrume", 60, 5, 150).Attack_Dis = 100;
            go.GetComponent<Monster>().m_dropSoulNum = 2;
            BoxCollider2D hitBox = go.transform.Find("noumenon/damageObject").GetComponent<BoxCollider2D>();
            hitBox.size = new Vector2(3f, 3f);
            // A burst, not a slash: no slash effect on the hero it hits; its depth reaches a hero as near
            // as sets it off (0.8) above or below it.
            hitBox.GetComponent<DamageInfo>().attack_effect = string.Empty;
            hitBox.GetComponent<DamageInfo>().damage_width = 1.6f;
            Blows(Anim(go, "idle", "move", "run", "rest", "attack0:0.6@MonsterDie", "beAttackedA:0.3>idle", "beAttackedB:0.3>idle", "beKnockedDown:0.6>idle", "die:0.6@DestorySelf"), "attack0");
            go.AddComponent<MonsterAnim>();
            go.AddComponent<AI_Spider_TumourGrume>();
            return go;
        }

        /// <summary>A lesser healing potion lying in the stage: a hero standing by it picks it up with the
        /// key; drunk, it gives back 30% of the hero's life at once.</summary>
        static GameObject HealingPotion()
        {
            AttributePotion potion = LyingPotion<AttributePotion>(Potion.PotionType.Lesser_Healing_Potion, "Lesser Healing Potion",
                "Gives back some life.", "A healing potion.", "I feel better.", "Healed");
            potion.powerValue = 30;
            potion.duration = 0;
            return potion.gameObject;
        }

        /// <summary>Food lying in the stage: picked up by key, eaten from the bag for some life.</summary>
        static GameObject Food(Supply.SupplyType type)
        {
            GameObject go = LyingItem(type.ToString());
            Supply food = go.AddComponent<Supply>();
            food.itemName = type.ToString();
            food.supplyType = type;
            food.value = type == Supply.SupplyType.Chicken || type == Supply.SupplyType.Dumpling ? 30 : 10;
            food.icon = Resources.Load<Sprite>("Supplies/" + type);
            food.itemNameForShow = Build.Text(type.ToString());
            food.intro = Build.Text(type.ToString());
            food.pickupDialog = Build.Text(type.ToString());
            food.remain_prefab = Remain(type);
            return go;
        }

        /// <summary>The leftovers of the foods, which the fragment pool throws out by name where a food is eaten.</summary>
        public static void Remains(FragmentMgr mgr)
        {
            mgr.fragment_prefab_list = new List<PhysicalSimulate>();
            foreach (Supply.SupplyType type in new[] { Supply.SupplyType.Apple, Supply.SupplyType.Banana, Supply.SupplyType.Chicken, Supply.SupplyType.Dumpling })
                mgr.fragment_prefab_list.Add(Remain(type).GetComponent<PhysicalSimulate>());
        }

        /// <summary>A food's leftover: a blank piece that flies off and lands.</summary>
        static GameObject Remain(Supply.SupplyType type) => Engine.BuildAsset(() =>
        {
            GameObject go = Obj(type + "_remain", null, typeof(PhysicalSimulate));
            Obj("noumenon", go.transform, typeof(SpriteRenderer));
            return go;
        });

        /// <summary>The glow over a hero being revived.</summary>
        public static GameObject SavingEffect() => Engine.BuildAsset(() =>
        {
            GameObject go = Obj("character_saving_effect", null, typeof(SpriteRenderer));
            Anim(go, "revive");
            return go;
        });

        /// <summary>A damage number: its text, and the clips that show it rising on either side and then
        /// free it for reuse.</summary>
        static GameObject DamageValue()
        {
            GameObject go = Obj("DamageValue", null, typeof(TextMesh));
            var states = new List<string>();
            foreach (string side in new[] { "right", "left" })
            {
                states.Add("display_add_" + side + "@DestroySelf");
                states.Add("display_critical_" + side + "@DestroySelf");
                for (int r = 0; r < 3; r++)
                    states.Add("display_" + side + "_" + r + "@DestroySelf");
                foreach (string element in new[] { "fire", "lightning", "ice", "poison", "chain" })
                    states.Add("display_" + element + "_" + side + "@DestroySelf");
            }
            Anim(go, states.ToArray());
            go.AddComponent<Solvenex.DamageValue>();
            return go;
        }

        /// <summary>A monster's parts: the body that is hit, its hit box (off until a clip puts it on),
        /// sprite and shadow, the Monster with nothing to unlock, and its table data.</summary>
        internal static MonsterData MonsterBody(GameObject go, string name, int hp, int attack, int speed)
        {
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            Transform noumenon = Obj("noumenon", go.transform, typeof(BoxCollider2D), typeof(BodyCollideDetector)).transform;
            noumenon.GetComponent<BodyCollideDetector>().special_beAtkEffect = string.Empty;
            BoxCollider2D hitBox = Obj("damageObject", noumenon, typeof(BoxCollider2D), typeof(DamageInfo)).GetComponent<BoxCollider2D>();
            hitBox.isTrigger = true;
            hitBox.enabled = false;
            hitBox.gameObject.tag = "eDamage_collider";
            Obj("body", noumenon, typeof(SpriteRenderer));
            Obj("shadow", go.transform, typeof(BoxCollider2D));
            Monster monster = go.AddComponent<Monster>();
            go.GetComponent<PhotonView>().ObservedComponents.Add(go.AddComponent<PhotonAnimatorView>());
            monster.unLockPropsList = new List<Props>();
            monster.unLockEquipList = new List<Equipment>();
            MonsterData data = go.AddComponent<MonsterData>();
            data.Name = name;
            data.Manual_Name = name;
            data.hp = hp;
            data.attack = attack;
            data.Speed = speed;
            return data;
        }

        /// <summary>The blows of the attack clips named: each switches the hit box on midway through the
        /// swing. The box holds the blow (Monster's data puts its attack there; a demon's, the hero's attack).</summary>
        static void Blows(Animator animator, params string[] attacks)
        {
            foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
                if (System.Array.IndexOf(attacks, clip.name) >= 0)
                    clip.SetCurve("noumenon/damageObject", typeof(BoxCollider2D), "m_Enabled", Switch(0.2f, 0.4f));
        }

        /// <summary>A goblin of the king's army (his cart calls them in): its body, hit box, shadow, table
        /// data, animator (its blows) and AI.</summary>
        static GameObject Goblin(string name, System.Type ai)
        {
            GameObject go = Obj(name, null, typeof(PhotonView), typeof(Rigidbody2D));
            // It strikes from up to 2.5 away (a soldier's approach stops 2 from the hero, a berserker's 1.2).
            MonsterBody(go, name, 200, 5, 150).Attack_Dis = 250;
            go.GetComponent<Monster>().m_dropSoulNum = 1;
            Animator animator = Anim(go, "idle", "move", "run", "rest", "talking", "attack0>idle", "dashAttack>idle", "beAttackedA:0.3>idle", "beAttackedB:0.3>idle", "beKnockedDown:0.6>idle", "die:0.6@DestorySelf");
            // The shooter's attack0 shoots (no code here makes its shot); the others strike, their
            // hit box reaching forward as far as they strike from, as the hero's does.
            if (ai != typeof(AI_Goblin_Shooter))
            {
                Blows(animator, "attack0", "dashAttack");
                BoxCollider2D hitBox = go.transform.Find("noumenon/damageObject").GetComponent<BoxCollider2D>();
                hitBox.size = new Vector2(2.5f, 1f);
                hitBox.offset = new Vector2(1.25f, 0f);
            }
            go.AddComponent<MonsterAnim>();
            go.AddComponent(ai);
            return go;
        }

        /// <summary>A slime: its body that is hit, its hit box, its shadow, its table data (300 HP,
        /// sure to drop coins, and souls) and its AI; its animator's clips (waking, hurt, death).</summary>
        static GameObject Slime()
        {
            GameObject go = Obj("Slime", null, typeof(PhotonView), typeof(Rigidbody2D));
            MonsterData data = MonsterBody(go, "Slime", 300, 5, 100);
            data.Attack_Dis = 100;
            data.coinDropNum = 1;
            data.coinDropProp = 100;
            // Its souls: two small ones and a big one.
            go.GetComponent<Monster>().m_dropSoulNum = 2;
            go.GetComponent<Monster>().m_dropBigSoulNum = 1;
            // "idle" first: the controller's entry state.
            Blows(Anim(go, "idle", "move", "run", "rest", "attack0>idle", "beAttackedA:0.3>idle", "beAttackedB:0.3>idle", "beKnockedDown:0.6>idle", "die:0.6@DestorySelf"), "attack0");
            go.AddComponent<MonsterAnim>();
            go.AddComponent<AI_Slime>();
            return go;
        }
    }
}
