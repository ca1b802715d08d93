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
        /// <summary>The first normal stage of level 1, entered from its left.</summary>
        public const string Level1Stage = "level1_stage1_LEFT";

        public static void Register()
        {
            Resources.Register("Slime", Slime);
            Resources.Register("UI/DamageValue", DamageValue);
            Resources.Register("Lesser_Healing_Potion", HealingPotion);
            // The coin a hero picks up rises over its head, then flies to its purse on the status panel.
            Resources.Register("UI/Game/money", () => Obj("money", null, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(GetMoneyAnim)));
            Resources.Register("UI/Game/money_fly", () => Obj("money_fly", null, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(GetMoneyFlyAnim)));
        }

        /// <summary>The hero's clips of using a bag item: drinking a potion, setting off an active prop
        /// (or a trap): the item takes effect midway, then the hero stands again.</summary>
        public static IEnumerable<AnimationClip> HeroClips()
        {
            foreach (string state in new[] { "drinkPotion", "activeItem", "trapped" })
            {
                AnimationClip clip = new AnimationClip { name = state, length = 0.6f };
                clip.AddEvent(new AnimationEvent { functionName = "UseItem", time = 0.3f });
                clip.AddEvent(new AnimationEvent { functionName = "jump_to_idle", time = clip.length });
                yield return clip;
            }
        }

        /// <summary>The scenes of the run after the start stage (registered after it, as in the build list).</summary>
        public static void RegisterScenes()
        {
            UnityEngine.SceneManagement.SceneManager.Register(Level1Stage, Level1);
        }

        /// <summary>The start stage's way in (where the heroes came from) and its way out to the right,
        /// a trigger the heroes walk into; and its monsters: a slime a few steps right of the spawn points.</summary>
        public static void StartStage(GameStage stage)
        {
            stage.entry_way = Way("entry_way", stage.transform, DIR.LEFT, new Vector3(-30f, 0f, 0f));
            stage.exit_ways.Add(Way("exit_way", stage.transform, DIR.RIGHT, new Vector3(20f, 0f, 0f)));
            // A potion on the floor left of the spawn points.
            GameObject potion = PhotonNetwork.Instantiate("Lesser_Healing_Potion", new Vector3(-4f, 0f, 0f), Quaternion.identity, 0);
            potion.transform.SetParent(stage.transform.Find("entity/item"), true);

            // The master makes the stage's monsters over the network, so that every client has them.
            GameObject slime = PhotonNetwork.Instantiate("Slime", new Vector3(5f, 0f, 0f), Quaternion.identity, 0);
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

        /// <summary>A normal stage of level 1: the stage with its entity layers and its ways, the
        /// controller that brings the heroes in (and saves the checkpoint), and a slime.</summary>
        static void Level1()
        {
            GameObject cam = Obj("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>().orthographic = true;
            cam.AddComponent<CameraEffectCtrl>();
            cam.AddComponent<CameraCtrl>();
            Prefabs.ImageEffects(cam);
            GameStage stage = Obj("stage").AddComponent<GameStage>();
            stage.stageName = Level1Stage;
            stage.level = StageLevel.level_1;
            stage.stage_name = Build.Text("Goblin Tower");
            stage.camera_min_x = -1000;
            stage.camera_max_x = 1000;
            stage.camera_min_y = -24;
            Transform entity = Obj("entity", stage.transform).transform;
            foreach (string layer in new[] { "hero", "monster", "other", "item", "effect", "props", "temp_objs" })
                Obj(layer, entity);
            stage.entry_way = Way("entry_way", stage.transform, DIR.LEFT, new Vector3(-10f, 0f, 0f));
            stage.exit_ways = new List<StageWay> { Way("exit_way", stage.transform, DIR.RIGHT, new Vector3(20f, 0f, 0f)) };
            stage.entry_way_objects = new List<StageWayObjects>();
            Obj("GameSceneChange", null, typeof(GameSceneChange));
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
            Anim(go, "idle", "move", "run", "rest", "attack0@HitBoxOff,ToIdle", "beAttackedA:0.3@ToIdle", "beAttackedB:0.3@ToIdle", "beKnockedDown:0.6@ToIdle", "die:0.6");
            go.AddComponent<MonsterAnim>();
            go.AddComponent<AI_Slime>();
            go.AddComponent<Clips>();
            return go;
        }
    }
}
