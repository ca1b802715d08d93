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
            GameObject cam = Camera();
            // The image effects the camera effects drive (the tutorial fades in through the overlay).
            foreach (System.Type effect in new[] { typeof(BlurOptimized), typeof(CameraMotionBlur), typeof(TiltShift), typeof(Twirl),
                typeof(ScreenOverlay), typeof(VignetteAndChromaticAberration), typeof(Fisheye) })
                ((Behaviour)cam.AddComponent(effect)).enabled = false;
            cam.AddComponent<CameraEffectCtrl>();
            cam.AddComponent<CameraCtrl>();
            Object.Instantiate(Prefabs.InGameUI());
            GameStage stage = Obj("stage").AddComponent<GameStage>();
            stage.stageName = "chapter2_scene1_tutor";
            stage.level = StageLevel.level_1;
            stage.stage_name = Text("Tutorial");
            stage.camera_min_x = -1000;
            stage.camera_max_x = 1000;
            stage.camera_min_y = -24;
            stage.exit_ways = new List<StageWay>();
            stage.entry_way_objects = new List<StageWayObjects>();
            Transform entity = Obj("entity", stage.transform).transform;
            foreach (string layer in new[] { "hero", "monster", "other", "item", "effect", "props", "temp_objs" })
                Obj(layer, entity);
            // The heroes come into the room walking in from its left end.
            StageWay entry = Obj("entry_way", stage.transform).AddComponent<StageWay>();
            entry.inputToMove = DIR.LEFT;
            stage.entry_way = entry;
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
    }
}
