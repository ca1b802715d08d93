using System.Collections.Generic;
using Solvenex;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The boss stage of the first level (GameStageCtrl sorts a scene named "level1" and "boss" into the
    /// level's boss list, chosen once the level's normal stages are done): the Goblin King on his war
    /// cart, pushed by three goblin slaves, and the boss stage controller that plays the entrance, sees
    /// the boss fall, drops the reward chest, unlocks the boss's items and gives the achievement.
    /// </summary>
    public static partial class Scenes
    {
        public const string GoblinKingStageName = "level1_boss_goblinKing";

        static void GoblinKingStage()
        {
            GameObject cam = StageCamera();
            // The "run!" tip the king's fight shows while his cart rolls.
            Obj("ui_run", cam.transform).SetActive(false);
            GameStage stage = Stage(GoblinKingStageName, "Goblin King's Tower");
            StageWay entry = Obj("entry_way", stage.transform).AddComponent<StageWay>();
            entry.inputToMove = DIR.LEFT;
            stage.entry_way = entry;
            // Before the boss (a root of the scene, which the monster puts in the stage's monster layer
            // as it is born): the stage is the current one when the boss's Start reads its entry.
            Obj("GameSceneChange", null, typeof(GameSceneChange));

            Monster boss = GoblinKing();

            GameObject ctrlGo = Obj("BossStageCtrl");
            BossStageUI ui = ctrlGo.AddComponent<BossStageUI>();
            ui.boss_list = new List<Monster> { boss };
            ui.boss_portrait_list = Resources.Load<Sprite>("Boss/GoblinKing_portrait");
            ui.boss_painting = Resources.Load<Sprite>("Boss/GoblinKing_painting");
            ui.boss_intro_sprite_dict = new DictionaryOfGameLanguageAndSprite();
            for (int i = 0; i < (int)GameLanguage.None; i++)
                ui.boss_intro_sprite_dict[(GameLanguage)i] = Resources.Load<Sprite>("Boss/GoblinKing_intro_" + (GameLanguage)i);
            BossStageCtrl ctrl = ctrlGo.AddComponent<BossStageCtrl>();
            ctrl.boss_list = new List<Monster> { boss };
            ctrl.born_gold_chest_pos = Obj("chest_pos", stage.transform).transform;
            ctrl.born_gold_chest_pos.position = new Vector3(10f, 0f, 0f);
            ctrl.gold_chest_prefab = Resources.Load<GameObject>("goldChest");
            ctrl.isNeed_boss_enter_InputCtrl = true;
            ctrl.cam_boss_offset = new Vector3(-4f, 0f, 0f);
            ctrl.can_show_boss_start_anim_timer = 1f;
            ctrl.can_show_boss_painting_timer = 2f;
            ctrl.cam_reset_timer = 1f;
            ctrl.recover_input_timer = 1f;
            ctrl.can_skip_anim_timer = 1f;
            ctrl.isNeed_boss_die_InputCtrl = true;
            ctrl.boss_die_recover_input_timer = 2f;
            ctrl.born_gold_chest_timer = 3f;
        }

        /// <summary>The king's cart: the body the heroes strike (the cart), its table data (a boss that
        /// does not fall over), its axe, the king and the slaves with their animators, and the fight's numbers.
        /// Killing it unlocks the war axe.</summary>
        static Monster GoblinKing()
        {
            GameObject go = View(Obj("GoblinKing", null, typeof(Rigidbody2D)), 50);
            go.transform.position = new Vector3(16f, -1.5f, 0f);
            MonsterData data = Play.MonsterBody(go, "Goblin_King", 600, 10, 100);
            data.Attack_Dis = 100;
            go.transform.Find("noumenon").GetComponent<BoxCollider2D>().size = new Vector2(3f, 2f);
            Monster monster = go.GetComponent<Monster>();
            monster.m_isBoss = true;
            monster.m_isCanFellDown = false;
            monster.m_dropSoulNum = 10;
            monster.m_dropBigSoulNum = 2;
            monster.unLockEquipList.Add(Resources.Load<GameObject>("War_Axe").GetComponent<Equipment>());
            Anim(go, "idle", "beAttackedA:0.3>idle", "beAttackedB:0.3>idle", "die:0.6");
            go.AddComponent<MonsterAnim>();

            GoblinKing_AI ai = go.AddComponent<GoblinKing_AI>();
            ai.tank = Obj("tank", go.transform).transform;
            Anim(ai.tank.gameObject, "idle", "move", "fire", "break");
            // The axe at the cart's front: a hit box the heroes are hurt by (two below the boss, as
            // BodyCollideDetector reads it), armed while the cart rolls; a hero's feet in it slow the cart.
            GameObject axe = Obj("axe", ai.tank, typeof(BoxCollider2D), typeof(DamageInfo), typeof(GoblinKing_DamageObject));
            axe.tag = "eDamage_collider";
            axe.transform.localPosition = new Vector3(-2f, 0f, 0f);
            axe.GetComponent<BoxCollider2D>().isTrigger = true;
            axe.GetComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            axe.GetComponent<DamageInfo>().attack_effect = string.Empty;   // the effects hold no slash
            GoblinKing_DamageObject blade = axe.GetComponent<GoblinKing_DamageObject>();
            blade.boss_ai = ai;
            blade.boss_tank_animator = ai.tank.GetComponent<Animator>();
            // The collider it puts on a hero it fells, for the first quarter of his fall.
            blade.hero_collide_break_ent = Obj("hero_collide_break", go.transform, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            blade.hero_collide_break_ent.enabled = false;
            ai.king = Obj("Goblin_King_Rider", ai.tank).transform;
            Anim(ai.king.gameObject, "idle", "fire", "angry", "discover", "excited", "silence", "shocked", "die");
            Transform[] slaves = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                slaves[i] = Obj("Goblin_Slave", go.transform).transform;
                slaves[i].localPosition = new Vector3(1.5f + i, 0f, 0f);
                Anim(slaves[i].gameObject, "idle", "push", "pushHeavily", "exhausted", "shocked", "fire", "beKnockedDown");
            }
            ai.drudgery0 = slaves[0];
            ai.drudgery1 = slaves[1];
            ai.drudgery2 = slaves[2];
            ai.tank_move_speed = 1f;
            ai.tank_dash_speed = 2f;
            ai.tank_axe_damage = 10;
            ai.tank_bomb_damage = 10;
            ai.goblin_soldier_prefab = Resources.Load<GameObject>("Goblin_Soldier");
            ai.goblin_shooter_prefab = Resources.Load<GameObject>("Goblin_Shooter");
            ai.goblin_berserker_prefab = Resources.Load<GameObject>("Goblin_Berserker");
            return monster;
        }
    }
}
