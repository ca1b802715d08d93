using System.Collections.Generic;
using Solvenex;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using static Start.Build;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>The Evil Earl of the prologue, who talks to the heroes while the story plays: his
        /// clip hands the keys to the players as it starts (PlayerCtrl), so a skip can be asked.</summary>
        static void EvilEarl()
        {
            GameObject earl = View(Obj("StoryNPC_Chapter0EvilEarl", null, typeof(Rigidbody2D)), 30);
            earl.GetComponent<Rigidbody2D>().gravityScale = 0;
            Transform noumenon = Obj("noumenon", earl.transform, typeof(BoxCollider2D)).transform;
            Obj("damageObject", noumenon, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().enabled = false;
            Obj("dialogBox", noumenon);
            Obj("shadow", earl.transform, typeof(BoxCollider2D));
            // The controller's entry state plays as the scene starts.
            Anim(earl, "idle:0.1@PlayerCtrl", "talking", "cast").Play("idle");
            StoryNPC_Chapter0EvilEarl npc = earl.AddComponent<StoryNPC_Chapter0EvilEarl>();
            npc.m_defaultDialog = Lines("So you have come at last.");
            npc.castFailDialog = Lines("What? The spell failed!");
            earl.AddComponent<Chapter0_EvilEarl>();
        }

        /// <summary>The tutorial a new record plays after the prologue (Tutor): the tutorial room where the
        /// heroes appear with their first weapon and armour and the pick-up key is shown, and the gate
        /// that takes them, once all stand in it, to the hall beyond.</summary>
        static void Tutor()
        {
            GameCamera();
            Object.Instantiate(Prefabs.InGameUI());
            GameStage stage = Stage("chapter2_scene1_tutor", "Tutorial");
            stage.gameObject.AddComponent<GameSceneChange>();

            Chapter2_TutorPart1 tutor = Obj("Chapter2_TutorPart1", null, typeof(Chapter2_TutorPart1)).GetComponent<Chapter2_TutorPart1>();
            tutor.tutor_prefab = PerLanguage(Prefabs.TutorUI());
            tutor.camera_minX = -20;
            tutor.camera_maxX = 20;
            tutor.camera_minY = -24;

            // The gate at the room's right end, and where the heroes come out in the hall.
            Chapter2_StageChangeCtrl change = Obj("Chapter2_StageChangeCtrl", stage.transform, typeof(Chapter2_StageChangeCtrl)).GetComponent<Chapter2_StageChangeCtrl>();
            GameObject gate = View(Obj("gate", change.transform), 20);
            gate.transform.position = new Vector3(12, 0, 0);
            BoxCollider2D way = gate.AddComponent<BoxCollider2D>();
            way.isTrigger = true;
            way.size = new Vector2(2, 4);
            gate.AddComponent<Chapter2_StageGateCollider>();
            change.gate = gate.transform;
            change.gate_exit = Obj("gate_exit", change.transform).transform;
            change.gate_exit.position = new Vector3(100, 0, 0);

            Transform spawn = Obj("PlayerSpawnPosition", null, typeof(SpawnPlayer)).transform;
            for (int i = 0; i < 8; i++)
                Obj("spawn_" + i, spawn).transform.position = new Vector3(2 * i, 0, 0);
        }

        /// <summary>Where a saved run is loaded (LoadProfile): a bare stage while the party is rebuilt
        /// from the profile, before the saved stage is loaded.</summary>
        static void LoadProfile()
        {
            GameCamera();
            Stage("LoadProfile", "");
            Obj("LoadProfileCtrl", null, typeof(LoadProfileCtrl));
        }

        /// <summary>A hall of the first level, as a saved run may stand in; the heroes walk in from the left.</summary>
        static void Hall()
        {
            GameCamera();
            Stage("level1_hall_1", "Prison Hall").gameObject.AddComponent<GameSceneChange>();
        }

        /// <summary>A stage: its entity layers, and the way the heroes come in (walking in from the left).</summary>
        static GameStage Stage(string name, string title)
        {
            GameStage stage = Obj("stage").AddComponent<GameStage>();
            stage.stageName = name;
            stage.level = StageLevel.level_1;
            stage.stage_name = Text(title);
            stage.camera_min_x = -1000;
            stage.camera_max_x = 1000;
            stage.camera_min_y = -24;
            stage.exit_ways = new List<StageWay>();
            stage.entry_way_objects = new List<StageWayObjects>();
            Transform entity = Obj("entity", stage.transform).transform;
            foreach (string layer in new[] { "hero", "monster", "other", "item", "effect", "props", "temp_objs" })
                Obj(layer, entity);
            StageWay entry = Obj("entry_way", stage.transform).AddComponent<StageWay>();
            entry.inputToMove = DIR.LEFT;
            stage.entry_way = entry;
            return stage;
        }

        /// <summary>The main camera of a stage, with the camera control and the image effects its effects drive.</summary>
        static GameObject GameCamera()
        {
            GameObject cam = Camera();
            foreach (System.Type effect in new[] { typeof(BlurOptimized), typeof(CameraMotionBlur), typeof(TiltShift), typeof(Twirl),
                typeof(ScreenOverlay), typeof(VignetteAndChromaticAberration), typeof(Fisheye) })
                ((Behaviour)cam.AddComponent(effect)).enabled = false;
            cam.AddComponent<CameraEffectCtrl>();
            cam.AddComponent<CameraCtrl>();
            return cam;
        }
    }
}
