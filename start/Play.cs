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
            Resources.Register("Broad_Sword", () => Prefabs.Equip("Broad_Sword", Equipment.EquipType.WEAPON, Equipment.EquipCategory.SINGLE_HANDED_MELEE));
            foreach (Supply.SupplyType type in new[] { Supply.SupplyType.Apple, Supply.SupplyType.Banana, Supply.SupplyType.Chicken, Supply.SupplyType.Dumpling })
                Resources.Register(type.ToString(), () => Food(type));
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
            // The special action of a one-handed sword: the shield goes up and stays up while the key
            // is held (the hero's code sends it back to idle when the key is let go).
            yield return new AnimationClip { name = "specialAction", length = 0.5f };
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
            StageWay dlcWay = Way("dlc_way", stage.transform, DIR.UP, new Vector3(16f, 16f, 0f));
            dlcWay.isToDLCLayer = true;
            stage.exit_ways.Add(dlcWay);
            GameObject gate = Obj("dlc_gate", stage.transform);
            gate.transform.position = new Vector3(16f, 16f, 0f);
            Anim(gate, "closed", "open", "opened", "close");
            Gate dlcGate = gate.AddComponent<Gate>();
            dlcGate.gateType = Gate.GateType.Closed;
            dlcGate.stageWay = dlcWay;
            gate.AddComponent<GateOpenWhenEnemiesOver>();
            // A potion on the floor of the first room, left of the spawn points.
            GameObject potion = PhotonNetwork.Instantiate("Lesser_Healing_Potion", new Vector3(-3f, 0f, 0f), Quaternion.identity, 0);
            potion.transform.SetParent(stage.transform.Find("entity/item"), true);
            // A sword on the floor of the first room, below the spawn points.
            GameObject sword = PhotonNetwork.Instantiate("Broad_Sword", new Vector3(2f, -2f, 0f), Quaternion.identity, 0);
            sword.transform.SetParent(stage.transform.Find("entity/item"), true);

            // The master makes the stage's monsters over the network, so that every client has them.
            GameObject slime = PhotonNetwork.Instantiate("Slime", new Vector3(16f, 12f, 0f), Quaternion.identity, 0);
            slime.name = "Slime";
            slime.transform.SetParent(stage.transform.Find("entity/monster"), true);
            // The controller's entry state.
            slime.GetComponent<Animator>().Play("idle");
        }

        /// <summary>A way between stages: a trigger across the whole depth of the stage, at pos.</summary>
        static StageWay Way(string name, Transform parent, DIR dir, Vector3 pos)
        {
            GameObject go = Obj(name, parent);
            go.transform.position = pos;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(2f, 100f);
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

        /// <summary>A lesser healing potion lying in the stage: a hero standing by it picks it up with the
        /// key; drunk, it gives back 30% of the hero's life at once.</summary>
        static GameObject HealingPotion()
        {
            GameObject go = Obj("Lesser_Healing_Potion", null, typeof(PhotonView), typeof(Rigidbody2D));
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            Obj("noumenon", go.transform, typeof(SpriteRenderer));
            BoxCollider2D feet = Obj("shadow", go.transform, typeof(BoxCollider2D), typeof(ItemCollideConfirmPickup)).GetComponent<BoxCollider2D>();
            feet.isTrigger = true;
            go.AddComponent<DropEntity>();
            AttributePotion potion = go.AddComponent<AttributePotion>();
            potion.itemName = "Lesser_Healing_Potion";
            potion.icon = Resources.Load<Sprite>("Potions/Lesser_Healing_Potion");
            potion.type = Potion.PotionType.Lesser_Healing_Potion;
            potion.powerValue = 30;
            potion.duration = 0;
            potion.drink_audio = string.Empty;
            potion.itemNameForShow = Build.Text("Lesser Healing Potion");
            potion.intro = Build.Text("Gives back some life.");
            potion.pickupDialog = Build.Text("A healing potion.");
            potion.useDialog = Build.Text("I feel better.");
            potion.drink_tips = Build.Text("Healed");
            potion.resist_drink_tips = Build.Text("Resisted");
            return go;
        }

        /// <summary>Food lying in the stage: picked up by key, eaten from the bag for some life.</summary>
        static GameObject Food(Supply.SupplyType type)
        {
            GameObject go = Obj(type.ToString(), null, typeof(PhotonView), typeof(Rigidbody2D));
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            Obj("noumenon", go.transform, typeof(SpriteRenderer));
            Obj("shadow", go.transform, typeof(BoxCollider2D), typeof(ItemCollideConfirmPickup)).GetComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<DropEntity>();
            Supply food = go.AddComponent<Supply>();
            food.itemName = type.ToString();
            food.supplyType = type;
            food.value = type == Supply.SupplyType.Chicken || type == Supply.SupplyType.Dumpling ? 30 : 10;
            food.icon = Resources.Load<Sprite>("Supplies/" + type);
            food.itemNameForShow = Build.Text(type.ToString());
            food.intro = Build.Text(type.ToString());
            food.pickupDialog = Build.Text(type.ToString());
            return go;
        }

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

        /// <summary>A slime: its body that is hit, its hit box, its shadow, its table data (300 HP,
        /// sure to drop coins) and its AI; its animator's clips (waking, hurt, death).</summary>
        static GameObject Slime()
        {
            GameObject go = Obj("Slime", null, typeof(PhotonView), typeof(Rigidbody2D));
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
            monster.unLockPropsList = new List<Props>();
            monster.unLockEquipList = new List<Equipment>();
            MonsterData data = go.AddComponent<MonsterData>();
            data.Name = "Slime";
            data.Manual_Name = "Slime";
            data.hp = 300;
            data.attack = 5;
            data.Speed = 100;
            data.Attack_Dis = 100;
            data.coinDropNum = 1;
            data.coinDropProp = 100;
            // "idle" first: the controller's entry state.
            Anim(go, "idle", "move", "run", "rest", "attack0>idle", "beAttackedA:0.3>idle", "beAttackedB:0.3>idle", "beKnockedDown:0.6>idle", "die:0.6");
            go.AddComponent<MonsterAnim>();
            go.AddComponent<AI_Slime>();
            return go;
        }
    }
}
