using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The local arena's scenes: the loading scene that starts the run of matches, one arena for
    /// each mode that has its scene (PVPMgr finds a mode's arena by "pvp" and the mode's name in the
    /// scene name), and the arena statistics.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>Between the seats screen and the first match: its stage controller tells the
        /// master the scene is loaded, which draws the order of the matches and loads the first.</summary>
        static void LoadPVPScene()
        {
            Camera();
            Object.Instantiate(Prefabs.InGameUI());
            Obj("PVP_StageCtrl", null, typeof(PVPStageCtrl));
        }

        /// <summary>The arena statistics: its controller spawns the statistics UI root and shows each
        /// player's card once every client has loaded.</summary>
        static void ArenaStatistics()
        {
            Camera();
            Obj("PVPStatisticsCtrl", null, typeof(PVPStatisticCtrl)).GetComponent<PVPStatisticCtrl>().ui_statistics_list = PerLanguage(Prefabs.StatisticsUI());
        }

        /// <summary>The survival arena: its room hands every hero one of its weapons (here the broad
        /// sword) once the match is set.</summary>
        static void SurvivalArena()
        {
            Arena("pvp_survival_1", typeof(PVPSurvivalMode), room =>
            {
                PVP_ChangeWeapon weapons = Obj("PVP_ChangeWeapon", room).AddComponent<PVP_ChangeWeapon>();
                weapons.weaponPrefabList = new List<Equipment> { Resources.Load<GameObject>("Broad_Sword").GetComponent<Equipment>() };
            });
        }

        /// <summary>The special-status arena: its mode turns every hero into the status it draws; its
        /// room is dark but around the heroes.</summary>
        static void SpecialStatusArena()
        {
            Arena("pvp_specialstatus_1", typeof(PVPSpecialStatusMode), room =>
                Obj("PVP_Blind_Room", room).AddComponent<PVP_Blind_Room>().blind_cover_prefab = Prefabs.BlindCover());
        }

        static void WealthyArena()
        {
            PVPWealthyMode mode = (PVPWealthyMode)Arena("pvp_wealthy_1", typeof(PVPWealthyMode));
            mode.godOfWealthyPrefab = Resources.Load<GameObject>("PVP_GodOfWealthy");
        }

        /// <summary>An arena: the stage with its entity layers, the stage controller, the heroes'
        /// spawn points, the mode, the room with its rules and points, and the in-game UI with the
        /// match clock and the end-of-match screen; furnish adds the pieces of its room.</summary>
        static PVPMode Arena(string name, System.Type mode, System.Action<Transform> furnish = null)
        {
            GameObject cam = Camera();
            cam.AddComponent<CameraEffectCtrl>();
            cam.AddComponent<CameraCtrl>();
            GameObject ui = Object.Instantiate(Prefabs.InGameUI());
            Prefabs.ArenaScreens(ui.transform);

            GameStage stage = Obj("stage").AddComponent<GameStage>();
            stage.stageName = name;
            stage.level = StageLevel.level_1;
            stage.stage_name = Text("Arena");
            stage.camera_min_x = -1000;
            stage.camera_max_x = 1000;
            stage.camera_min_y = -24;
            stage.exit_ways = new List<StageWay>();
            stage.entry_way_objects = new List<StageWayObjects>();
            Transform entity = Obj("entity", stage.transform).transform;
            foreach (string layer in new[] { "hero", "monster", "other", "item", "effect", "props", "temp_objs" })
                Obj(layer, entity);

            Obj("PVP_StageCtrl", null, typeof(PVPStageCtrl));
            Transform spawn = Obj("PlayerSpawnPosition", null, typeof(SpawnPlayer)).transform;
            for (int i = 0; i < 4; i++)
                Obj("spawn_" + i, spawn).transform.position = new Vector3(3 * i, 0, 0);

            PVPMode pvpMode = (PVPMode)Obj(mode.Name, null).AddComponent(mode);
            pvpMode.game_time = 60f;

            GameObject positions = Obj("PVP_PositionDataMgr", null, typeof(PVP_PositionDataMgr));
            Obj("CameraPositionList", positions.transform);
            Obj("MonsterBornPositionList", positions.transform);

            PVP_InitPara_Ctrl room = Obj("room", stage.transform, typeof(PVP_InitPara_Ctrl)).GetComponent<PVP_InitPara_Ctrl>();
            room.treasureList = new List<GameObject>();
            room.monsterList = new List<GameObject>();
            Points(room.transform, "PlayerBornPositionList", 4, 0);
            Points(room.transform, "PlayerRebornPositionList", 4, 0);
            Points(room.transform, "TreasureBornPositionList", 3, 4);
            Points(room.transform, "CameraPositionList", 1, 0);
            furnish?.Invoke(room.transform);
            return pvpMode;
        }

        static void Points(Transform room, string name, int count, float y)
        {
            Transform list = Obj(name, room).transform;
            for (int i = 0; i < count; i++)
                Obj("point_" + i, list).transform.localPosition = new Vector3(-6 + 4 * i, y, 0);
        }
    }

    public static partial class Prefabs
    {
        /// <summary>The arena's screens in the in-game UI root: the match clock and the end-of-match
        /// screen (winner banner, the winners' pictures, Continue / Back).</summary>
        public static void ArenaScreens(Transform root)
        {
            Transform game = root.Find("Game_Canvas");
            Transform menu = root.Find("Menu_Canvas");
            UI_PVPGameUI clock = Obj("PVP_GameUI", game, typeof(UI_PVPGameUI)).GetComponent<UI_PVPGameUI>();
            Text("time_text", clock.transform);
            clock.countdown_list = new List<Image>();
            for (int i = 0; i < 4; i++)
                clock.countdown_list.Add(Obj("countdown_" + i, clock.transform).AddComponent<Image>());

            root.GetComponent<UIMgr>().moneyValueMgr = Obj("MoneyValueMgr", game, typeof(MoneyValueMgr)).GetComponent<MoneyValueMgr>();

            UI_PVPGameOver over = Obj("PVPGameOverMenu", menu, typeof(UI_PVPGameOver)).GetComponent<UI_PVPGameOver>();
            Transform t = over.transform;
            over.winner_text = Obj("winner_text", t).transform;
            over.winner_text.localPosition = new Vector3(0, 600, 0);
            over.player_parent = Obj("player_parent", t).transform;
            over.Winner_list = Obj("Winner_list", t).transform;
            over.bottom = Obj("bottom", t).transform;
            over.bottom.localPosition = new Vector3(0, -300, 0);
            over.material = new Material((Shader)null);
            over.winner_player_image_list = new List<Image>();
            over.index_image_list = new List<Sprite>();
            for (int i = 0; i < 4; i++)
            {
                over.winner_player_image_list.Add(Obj("winner_" + i, over.Winner_list).AddComponent<Image>());
                over.index_image_list.Add(Resources.Load<Sprite>("UI/PVP/player_" + (i + 1)));
            }
            over.menuList = new List<GameObject>();
            foreach (string entry in new[] { "continue", "back" })
                over.menuList.Add(Obj("select", Text(entry, over.bottom).transform));
            over.ui_player_prefab = ArenaFigure();
        }

        /// <summary>The popup of gold gained or lost over a hero: its text plays a clip to either side
        /// whose end hands it back to the pool.</summary>
        static GameObject MoneyEffect()
        {
            GameObject effect = Obj("MoneyEffect", null, typeof(RectTransform));
            GameObject value = Obj("value", effect.transform, typeof(Text));
            Anim(value, "drop_money_right@DestroySelf", "drop_money_left@DestroySelf");
            value.AddComponent<MoneyValue>();
            return effect;
        }

        /// <summary>A gold coin on the ground, worth one gold.</summary>
        static GameObject CoinPrefab()
        {
            GameObject go = Obj("COIN", null, typeof(PhotonView), typeof(Rigidbody2D));
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            Obj("noumenon", go.transform, typeof(SpriteRenderer), typeof(BoxCollider2D));
            // A hero whose feet touch it picks it up.
            Obj("shadow", go.transform, typeof(BoxCollider2D), typeof(ItemCollidePickup)).GetComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<DropEntity>();
            Coin coin = go.AddComponent<Coin>();
            coin.itemName = "COIN";
            coin.type = Coin.CoinType.COIN;
            coin.value = 1;
            return go;
        }

        /// <summary>The God of Wealth of the wealth arena: a spirit that wanders and drops coins.</summary>
        static GameObject GodOfWealthy()
        {
            GameObject god = Obj("PVP_GodOfWealthy", null, typeof(PhotonView), typeof(BoxCollider2D));
            god.GetComponent<BoxCollider2D>().isTrigger = true;
            Anim(god, "idle");
            god.AddComponent<PVP_GodOFWealthyCtrl>();
            return god;
        }

        /// <summary>The werewolf a hero turns into (made by name beside its hero, whose moves and hits it
        /// follows): its claws strike with the hit box its attack clips switch on, after the clip's
        /// event has set the blow's damage.</summary>
        static GameObject WereWolf()
        {
            GameObject wolf = Obj("Character_Werewolf", null, typeof(PhotonView));
            Transform noumenon = Obj("noumenon", wolf.transform, typeof(SpriteRenderer)).transform;
            BoxCollider2D claws = Obj("damageObject", noumenon, typeof(BoxCollider2D), typeof(DamageInfo)).GetComponent<BoxCollider2D>();
            claws.isTrigger = true;
            claws.enabled = false;
            claws.gameObject.tag = "mDamage_collider";
            claws.size = new Vector2(1.5f, 1f);
            claws.offset = new Vector2(0.75f, 0f);
            var clips = new List<AnimationClip>();
            foreach (string state in new[] { "idle", "move", "run", "jump", "jump_attack", "jump_attack_end", "fellDown", "beAttackedA", "beAttackedB", "die", "revive", "specialAction", "dashAttack" })
                clips.Add(new AnimationClip { name = state, length = 0.4f });
            foreach (string attack in new[] { "attackA", "attackAA", "attackAAA" })
            {
                AnimationClip clip = new AnimationClip { name = "attack." + attack, length = 0.4f };
                clip.AddEvent(new AnimationEvent { functionName = "setDamageInfo", time = 0.1f });
                clip.SetCurve("noumenon/damageObject", typeof(BoxCollider2D), "m_Enabled", Switch(0.15f, 0.3f));
                clips.Add(clip);
            }
            var controller = new RuntimeAnimatorController("Character_Werewolf", clips.ToArray());
            foreach (string state in new[] { "attackA", "attackAA", "attackAAA", "dashAttack", "specialAction", "jump_attack_end", "fellDown", "beAttackedA", "beAttackedB", "revive" })
                controller.AddTransition(state, "idle");
            wolf.AddComponent<Animator>().runtimeAnimatorController = controller;
            CharacterWereWolf werewolf = wolf.AddComponent<CharacterWereWolf>();
            werewolf.duration = 30f;
            werewolf.wolf_damage = 20f;
            werewolf.wolf_move_speed = 5.5f;
            return wolf;
        }

        /// <summary>The dark of a blind room: a cover over the screen whose material leaves a window
        /// around each hero.</summary>
        public static GameObject BlindCover() => Engine.BuildAsset(() =>
        {
            GameObject cover = Obj("BlindCover");
            Obj("noumenon", cover.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sharedMaterial = new Material((Shader)null);
            cover.AddComponent<BlindCoverCtrl>();
            return cover;
        });

        /// <summary>The figure the end-of-match screen copies for each hero: its look and animator.</summary>
        static GameObject ArenaFigure() => Engine.BuildAsset(() =>
        {
            HumanAppearance look = Look(null);
            Anim(look.gameObject, "idle");
            return look.gameObject;
        });
    }
}
