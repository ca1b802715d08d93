using System.Collections.Generic;
using Solvenex;
using UnityEngine;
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

        /// <summary>Where a saved run is loaded (LoadProfile): a bare stage while the party is rebuilt
        /// from the profile, before the saved stage is loaded.</summary>
        static void LoadProfile()
        {
            StageCamera();
            Stage("LoadProfile", "");
            Obj("LoadProfileCtrl", null, typeof(LoadProfileCtrl));
        }

        /// <summary>A hall of the first level, as a saved run may stand in; the heroes walk in from the left.</summary>
        static void Hall()
        {
            StageCamera();
            GameStage stage = Stage("level1_hall_1", "Prison Hall");
            StageWay entry = Obj("entry_way", stage.transform).AddComponent<StageWay>();
            entry.inputToMove = DIR.LEFT;
            stage.entry_way = entry;
            Obj("GameSceneChange", null, typeof(GameSceneChange));
            // A chest, named by its place in the stage (its Start makes it chest_0_level_1_N).
            GameObject chest = View(Obj("chest", stage.transform.Find("entity/other"), typeof(Rigidbody2D)), 40);
            chest.GetComponent<Rigidbody2D>().gravityScale = 0;
            chest.transform.position = new Vector3(6, 0, 0);
            Obj("noumenon", chest.transform, typeof(SpriteRenderer));
            Obj("shadow", chest.transform, typeof(BoxCollider2D));
            BoxCollider2D open = Obj("chest_collide", chest.transform, typeof(BoxCollider2D), typeof(SceneItemCollideDetector)).GetComponent<BoxCollider2D>();
            open.isTrigger = true;
            Anim(chest, "idle", "open", "opened");
            Chest box = chest.AddComponent<Chest>();
            // The name and text its tip shows a hero standing by it.
            box.itemName = Text("Chest");
            box.itemIntro = Text("Open it.");
            SpearTrap(stage, new Vector3(2f, -4f, 0f));
            HallEnchanter(stage);
            Stations.HallStage(stage);
            Play.Hall(stage);
        }
    }
}
