using Solvenex;
using UnityEngine;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The capture scenes of the trailer and the videos, loaded on top of a running stage
    /// (`load Trailer1`, `load VideoGoblinTank`, `load VideoPrisoner`): the scripted actors and the
    /// camera moves their scripts play. Not on the player's path.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The trailer's clash: the main camera zooms in from far out, then three slimes (and the
        /// stage's own) charge at the heroes (the middle one at the heroes' middle, the others at the topmost and
        /// the lowest hero).</summary>
        static void Trailer1()
        {
            Trailer.Trailer1Camera cam = UnityEngine.Camera.main.gameObject.AddComponent<Trailer.Trailer1Camera>();
            cam.start_size = 12;
            cam.zoom_speed = 6;
            cam.zoom_speedup_duration = 1;

            Trailer.Trailer1Ctrl ctrl = Obj("Trailer1Ctrl", null, typeof(Trailer.Trailer1Ctrl)).GetComponent<Trailer.Trailer1Ctrl>();
            ctrl.delay_start_cam_time = 0.5f;
            ctrl.delay_monster_clash_time = 2;
            ctrl.middle_monster_target = Obj("middle_monster_target").transform;

            // The stage's own monsters take part too, at the heroes' middle.
            Transform monsters = Object.FindObjectOfType<GameStage>().transform.Find("entity/monster");
            foreach (Transform monster in monsters)
                if (monster.GetComponent<MonsterAI>() != null)
                    monster.gameObject.AddComponent<Trailer.Trailer1Monster>();
            int[] focus = { 1, 0, -1 };
            for (int i = 0; i < focus.Length; i++)
            {
                // A slime, as the stage makes its own: body, animator and its own AI, which charges at the target set.
                GameObject monster = PhotonNetwork.Instantiate("Slime", new Vector3(12, 2 - 2 * i, 0), Quaternion.identity, 0);
                monster.name = "trailer_monster_" + i;
                monster.transform.SetParent(monsters, true);
                monster.GetComponent<Animator>().Play("idle");
                monster.AddComponent<Trailer.Trailer1Monster>().focus_target_pos = focus[i];
            }
        }

        /// <summary>The goblin tank video: the tank fires, then the goblins push it left with the king on
        /// top, raising dust, the camera following and the hero kept ahead of it.</summary>
        static void VideoGoblinTank()
        {
            GameObject tank = Obj("goblin_tank", Object.FindObjectOfType<GameStage>().transform.Find("entity/other"));
            tank.transform.localPosition = new Vector3(20, 0, 0);
            VideoGoblinTank video = tank.AddComponent<VideoGoblinTank>();
            video.tank_animator = Anim(tank, "idle", "fire", "move");
            video.king_animator = Anim(Obj("goblin_king", tank.transform), "idle", "excited");
            video.d1_animator = Anim(Obj("goblin_1", tank.transform), "idle", "pushHeavily");
            video.d2_animator = Anim(Obj("goblin_2", tank.transform), "idle", "pushHeavily");
            video.d3_animator = Anim(Obj("goblin_3", tank.transform), "idle", "pushHeavily");
            video.character_transform = DDSystem.Instance.GetLocalPlayer().transform;
            video.main_camera = UnityEngine.Camera.main.transform;
        }

        /// <summary>The prisoners' video: one falls in and walks off, another follows; each then wanders as
        /// the NPC it is.</summary>
        static void VideoPrisoner()
        {
            Transform other = Object.FindObjectOfType<GameStage>().transform.Find("entity/other");
            VideoPrisonerBody("prisoner_first", other, new Vector3(6, 0, 0), 911).AddComponent<VideoPrisonerFirst>();
            VideoPrisonerBody("prisoner_follow", other, new Vector3(9, 0, 0), 912).AddComponent<VideoPrisonerFollow>();
        }

        static GameObject VideoPrisonerBody(string name, Transform parent, Vector3 at, int viewID)
        {
            GameObject go = Stations.NpcBody(name, parent, at, viewID);
            Anim(go, "idle", "move", "fellDown");
            go.AddComponent<NpcAnim>();
            go.AddComponent<NpcFunction>();
            go.AddComponent<NpcMoveAI>().enabled = false;
            return go;
        }
    }
}
