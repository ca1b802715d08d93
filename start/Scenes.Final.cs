using Solvenex;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The end of a round: the last level's boss stage (the Evil Earl beaten, his way out open at the
    /// right) and the Duke's secret room of the first round it leads to, where the round ends: the
    /// heroes walk in, daggers strike them, a stranger comes and turns into the earl, who speaks;
    /// then the first round's ending.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The scenes of a round's end (one line in Register).</summary>
        static void RegisterFinal()
        {
            SceneManager.Register("level4_boss", LastBossStage);
            SceneManager.Register("chapterFinal_dukeSecretRoom_firstRound", SecretRoomFirstRound);
            SceneManager.Register("chapter3_scene1_imperialWar", ImperialWar);
            SceneManager.Register("chapterFinal_dukeSecretRoom_secondRound", SecretRoomSecondRound);
            SceneManager.Register("chapterFinal_dukeSecretRoom_thirdRound", SecretRoomThirdRound);
            // The end film: art only, no class of the game drives it, so a blank scene stands for it.
            SceneManager.Register("chapterFinal_thirdRound_cgEnd", () => { });
            // What a round finished in a daily challenge unlocks, and the animation that shows it.
            foreach (string armor in ChallengeArmors)
                Resources.Register(armor, () => Prefabs.Equip(armor, Equipment.EquipType.ARMOR, Equipment.EquipCategory.LIGHT));
            Resources.Register("UnlockAnim", () =>
            {
                GameObject anim = Obj("UnlockAnim", null, typeof(UnLockItemEvent));
                Anim(anim, "idle", "unlock:2@AnimEnd");
                return anim;
            });
            Resources.Register("SoulsGem", () =>
            {
                GameObject gem = Stations.Treasure(Props.TreasureCategory.SoulsGem, typeof(SoulsGem));
                gem.GetComponent<SoulsGem>().effect_prefab = Engine.BuildAsset(() => Obj("soulsGem_break", null, typeof(SpriteRenderer)));
                return gem;
            });
        }

        /// <summary>The souls gem, a treasure a hero may hold in the bag (the game never drops it; one
        /// line in Data.Props). On Nightmare it wakes the heroes in the third round's room.</summary>
        public static void SoulsGemInfo(PropsMgr mgr)
        {
            string name = Props.TreasureCategory.SoulsGem.ToString();
            mgr.passive_treasure_list.Add(new PropsInfo
            {
                itemName = name, typeIndex = name, isCanDrop = true, icon_name = name,
                itemNameForShow = Text("Souls Gem"), intro = Text("Souls Gem"),
                dropConditions = new DropConditions { stageLevel = StageLevel.level_1, stageType = StageType.Normal },
                props_type = Props.PropsType.Passive, passive_type = Props.PassiveType.Treasure, treasure_category = Props.TreasureCategory.SoulsGem,
                drop_num = 1, drop_allow_player_num = 1,
            });
        }

        static readonly string[] ChallengeArmors = { "Challenger Armor", "Challenger Golden Armor" };

        /// <summary>The challenger's armours, locked until a round is finished in a daily challenge
        /// (one line in Data.Equipment).</summary>
        public static void ChallengeGear(EquipmentMgr mgr)
        {
            foreach (string armor in ChallengeArmors)
                mgr.armors.Add(new EquipmentInfo
                {
                    itemName = armor, typeIndex = armor, isCanDrop = false, icon_name = armor,
                    itemNameForShow = Text(armor), intro = Text(armor), manual_intor = Text(armor),
                    dropConditions = new DropConditions { stageLevel = StageLevel.level_5, stageType = StageType.Normal },
                    type = Equipment.EquipType.ARMOR, category = Equipment.EquipCategory.LIGHT,
                });
        }

        /// <summary>The last level's boss stage, as a saved run comes back to it once the boss is
        /// dead: the way out where the Earl's death puts it, to the next layer.</summary>
        static void LastBossStage()
        {
            StageCamera();
            GameStage stage = Stage("level4_boss", "Throne Room");
            stage.level = StageLevel.level_5;
            StageWay entry = Obj("entry_way", stage.transform).AddComponent<StageWay>();
            entry.inputToMove = DIR.LEFT;
            stage.entry_way = entry;
            GameObject way = Obj("exit_way", stage.transform);
            way.transform.position = new Vector3(18f, 0f, 0f);
            BoxCollider2D trigger = way.AddComponent<BoxCollider2D>();
            trigger.isTrigger = true;
            trigger.size = new Vector2(2f, 100f);
            StageWay exit = way.AddComponent<StageWay>();
            exit.inputToMove = DIR.RIGHT;
            exit.isToNextLayer = true;
            stage.exit_ways.Add(exit);
            Obj("GameSceneChange", null, typeof(GameSceneChange));
            SpawnPoints();
        }

        /// <summary>The Duke's secret room of the first round: its controller, the stranger and the
        /// earl (off stage until their turn), the dagger thrown at each hero.</summary>
        static void SecretRoomFirstRound()
        {
            StageCamera();
            GameStage stage = Stage("chapterFinal_dukeSecretRoom_firstRound", "Secret Room");
            StageWay entry = Obj("entry_way", stage.transform).AddComponent<StageWay>();
            entry.inputToMove = DIR.LEFT;
            stage.entry_way = entry;
            Obj("GameSceneChange", null, typeof(GameSceneChange));
            SpawnPoints();

            Transform other = stage.transform.Find("entity/other");
            GameObject stranger = ChapterCreature("npcMysterious", other, 61, "idle", "move");
            GameObject earl = ChapterCreature("npcEarl", other, 62, "idle", "talking");
            ChapterFinal_DukeSecretRoom_FirstRound room = View(Obj("ChapterFinalCtrl"), 60).AddComponent<ChapterFinal_DukeSecretRoom_FirstRound>();
            room.npcMysterious = stranger;
            room.npcEarl = earl;
            room.earl_dialog = Lines("At last. The Duke's secret is mine.");
            room.flying_dagger = Engine.BuildAsset(() =>
            {
                GameObject dagger = Obj("flying_dagger", null, typeof(SpriteRenderer));
                Anim(dagger, "fly", "hit");
                return dagger;
            });
        }

        /// <summary>The Duke's secret room of the second round: Death comes through a portal, talks with
        /// the heroes and takes them over; the statistics follow.</summary>
        static void SecretRoomSecondRound()
        {
            ChapterFinal_DeathNpc death = DeathRoom("chapterFinal_dukeSecretRoom_secondRound", out GameObject portal, out GameObject tip);
            ChapterFinal_DukeSecretRoom_SecondRound room = View(Obj("ChapterFinalCtrl"), 78).AddComponent<ChapterFinal_DukeSecretRoom_SecondRound>();
            room.npc_death = death;
            room.portal = portal;
            room.astonish_tip_prefab = tip;
            room.death_dialog = Lines("You came back.", "The Duke is dead, and so are you.", "Now you serve me.");
            room.hero_dialog = Lines("Who are you?", "Never!");
            room.becontrol_anim_clip = new AnimationClip { name = "beControlled", length = 1f };
        }

        /// <summary>The Duke's secret room of the third round: Death again, who talks, strikes and takes
        /// the heroes over; then the end film (on Nightmare, a souls gem a hero holds wakes them instead).</summary>
        static void SecretRoomThirdRound()
        {
            ChapterFinal_DeathNpc death = DeathRoom("chapterFinal_dukeSecretRoom_thirdRound", out GameObject portal, out GameObject tip);
            ChapterFinal_DukeSecretRoom_ThirdRound room = View(Obj("ChapterFinalCtrl"), 78).AddComponent<ChapterFinal_DukeSecretRoom_ThirdRound>();
            room.npc_death = death;
            room.portal = portal;
            room.astonish_tip_prefab = tip;
            room.death_dialog = Lines("Again you come.", "Three times you have walked this road.", "Enough.", "Sleep now, and serve me.");
            room.becontrol_anim_clip = new AnimationClip { name = "beControlled", length = 1f };
            room.normal_anim_clip = new AnimationClip { name = "die", length = 1f };
            room.wakeUp_death_dialog = Lines("What? You resist me?", "Then go, for now.");
            room.wakeUp_hero_dialog = Lines("We are free!");
        }

        /// <summary>The Duke's secret room of the later rounds: the stage, Death (unseen until the portal
        /// brings him) and his portal, and the surprise mark shown over each hero.</summary>
        static ChapterFinal_DeathNpc DeathRoom(string sceneName, out GameObject portal, out GameObject astonishTip)
        {
            StageCamera().AddComponent<Chapter0_Camera>();   // shaken as Death comes and goes
            GameStage stage = Stage(sceneName, "Secret Room");
            StageWay entry = Obj("entry_way", stage.transform).AddComponent<StageWay>();
            entry.inputToMove = DIR.LEFT;
            stage.entry_way = entry;
            Obj("GameSceneChange", null, typeof(GameSceneChange));
            SpawnPoints();

            Transform other = stage.transform.Find("entity/other");
            GameObject death = View(Obj("Death", other, typeof(Rigidbody2D)), 79);
            death.GetComponent<Rigidbody2D>().gravityScale = 0;
            death.transform.position = new Vector3(6f, 0.3f, 0f);
            Transform noumenon = Obj("noumenon", death.transform, typeof(BoxCollider2D), typeof(SpriteRenderer)).transform;
            Obj("dialogBox", noumenon, typeof(SpriteRenderer)).transform.localPosition = new Vector3(0, 1.5f, 0);
            Obj("damageObject", noumenon);
            Obj("shadow", death.transform, typeof(BoxCollider2D));
            Anim(death, "idle", "attack0@BornBall").Play("idle");
            death.AddComponent<Entity>();
            portal = Obj("portal", other);
            portal.transform.position = new Vector3(7f, 0.3f, 0f);
            Anim(portal, "idle", "portalAppear", "portalDisappear");
            astonishTip = Engine.BuildAsset(() =>
            {
                GameObject tip = Obj("astonish_tip", null, typeof(SpriteRenderer));
                Anim(tip, "dialogBox_appear", "dialogBox_disappear");
                return tip;
            });
            ChapterFinal_DeathNpc npc = death.AddComponent<ChapterFinal_DeathNpc>();
            npc.Name = "Death";
            // The ball his attack sends to each hero; it stays on the hero's body.
            npc.energy_ball = Engine.BuildAsset(() =>
            {
                GameObject ball = Obj("energyBall", null, typeof(SpriteRenderer), typeof(Entity));
                Anim(ball, "idle", "activate", "disappear");
                ball.AddComponent<ChapterFinal_energyBall>();
                return ball;
            });
            portal.AddComponent<ChapterFinal_portal>().monster = npc;
            return npc;
        }

        /// <summary>The first round's ending, the imperial war: the paladins charge the earl, his
        /// beetles throw them back; its camera is moved by the cutscene. Then the statistics.</summary>
        static void ImperialWar()
        {
            StageCamera().AddComponent<Chapter3_Camera>();
            GameStage stage = Stage("chapter3_scene1_imperialWar", "Imperial War");
            Transform other = stage.transform.Find("entity/other");
            Chapter3_ImperialWarCtrl war = View(Obj("Chapter3_ImperialWarCtrl"), 63).AddComponent<Chapter3_ImperialWarCtrl>();
            war.evil_earl = ChapterCreature("evil_earl", other, 64, "idle", "talking", "attack0").GetComponent<Creature>();
            war.evil_earl.transform.position = new Vector3(12f, 0f, 0f);
            war.monster_1 = ChapterCreature("monster_1", other, 65, "idle").GetComponent<Creature>();
            war.monster_1.transform.position = new Vector3(14f, 1f, 0f);
            war.beettariusC = ChapterCreature("beettariusC", other, 66, "idle", "born", "attack1").transform;
            war.beettariusD = ChapterCreature("beettariusD", other, 67, "idle", "born", "attack1").transform;
            war.npc_leader = Paladin("npc_leader", other, 68, new Vector3(-10f, 0f, 0f));
            war.defeated_leader = Paladin("defeated_leader", other, 69, new Vector3(1000f, 1000f, 0f));
            war.npc_list = new System.Collections.Generic.List<PaladinNpc>();
            for (int i = 0; i < 8; i++)
                war.npc_list.Add(Paladin("paladin_" + i, other, 70 + i, new Vector3(-12f - i % 2, 1.5f - i * 0.4f, 0f)));
            war.leaderDialog_list = Lines("Earl! Your treason ends here.");
            war.evilEarlDialog_list = Lines("The empire is mine already.");
            war.leader_rush_dialog = Text("Charge!");
            war.leader_beDefeated_dialog = Text("Fall back! Fall back!");
            war.evilEarl_last_dialog = Text("Run, little knights.");
            war.monster_1_dialog = Text("Grrr...");
        }

        /// <summary>A paladin of the imperial war: an NPC with its body, dialog box and clips.</summary>
        static PaladinNpc Paladin(string name, Transform parent, int viewID, Vector3 at)
        {
            GameObject go = View(Obj(name, parent, typeof(Rigidbody2D)), viewID);
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            go.transform.position = at;
            Transform noumenon = Obj("noumenon", go.transform, typeof(BoxCollider2D), typeof(SpriteRenderer)).transform;
            Obj("dialogBox", noumenon);
            Obj("shadow", go.transform, typeof(BoxCollider2D));
            Anim(go, "idle", "run", "itemActivate").Play("idle");
            go.AddComponent<Entity>();
            PaladinNpc paladin = go.AddComponent<PaladinNpc>();
            paladin.Name = name;
            return paladin;
        }

        /// <summary>A figure of a chapter's cutscene: its body with the dialog box, its shadow, its
        /// clips; far off stage until the cutscene brings it in.</summary>
        static GameObject ChapterCreature(string name, Transform parent, int viewID, params string[] clips)
        {
            GameObject go = View(Obj(name, parent, typeof(Rigidbody2D)), viewID);
            go.GetComponent<Rigidbody2D>().gravityScale = 0;
            go.transform.position = new Vector3(50f, 30f, 0f);
            Transform noumenon = Obj("noumenon", go.transform, typeof(BoxCollider2D), typeof(SpriteRenderer)).transform;
            Obj("damageObject", noumenon, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().enabled = false;
            Obj("dialogBox", noumenon);
            Obj("shadow", go.transform, typeof(BoxCollider2D));
            Anim(go, clips).Play(clips[0]);
            go.AddComponent<Creature>();
            return go;
        }
    }
}
