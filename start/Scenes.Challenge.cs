using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The daily challenge: the challenge NPC right of the start stage's first gate, its choice
    /// screen, the challenge stage it sends an agreeing party to (through the start stage's first
    /// exit, which it redirects), and the task tips shown there.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The challenge's prefabs (one line in Prefabs.Register).</summary>
        public static void RegisterChallenge()
        {
            for (int i = 0; i < (int)GameLanguage.None; i++)
            {
                Resources.Register("UI/Challenge/ChallengeIntroUI_" + (GameLanguage)i, ChallengeIntroUI);
                Resources.Register("UI/Challenge/ChallengeTips_" + (GameLanguage)i, ChallengeTips);
            }
        }

        /// <summary>The challenge NPC in the start stage's hall (one line in StartStage).</summary>
        public static void ChallengeNpc(GameStage stage) => ChallengeNpc(stage, new Vector3(12f, 13f, 0f));

        /// <summary>The challenge NPC: offers the day's challenge, or, once agreed, to give it up.</summary>
        static void ChallengeNpc(GameStage stage, Vector3 at)
        {
            GameObject go = Stations.NpcBody("ChallengeNpc", stage.transform.Find("entity/other"), at, 904);
            go.GetComponent<Solvenex.Npc>().m_defaultDialog = Lines();
            Anim(go, "challenge_cancel", "talk_start", "active");
            ChallengeNpcFunction challenge = go.AddComponent<ChallengeNpcFunction>();
            challenge.m_introDialog = Lines("Every day brings its own trial.", "Take it, and the run plays by its rules.");
            challenge.m_choiceDiaolog = Text("Will you take today's challenge?");
            challenge.m_agreeDialog = Text("Then go. The way is open.");
            challenge.m_refuseDialog = Text("Another time, then.");
            challenge.m_backDialog = Text("Back to the start with you.");
        }

        /// <summary>The challenge stage: its controller starts the day's tasks; the challenge NPC,
        /// right of where the heroes come in, lets them give it up.</summary>
        static void ChallengeStage()
        {
            StageCamera();
            GameStage stage = Stage("ChallengeStage", "Challenge");
            StageWay entry = Obj("entry_way", stage.transform).AddComponent<StageWay>();
            entry.inputToMove = DIR.RIGHT;
            stage.entry_way = entry;
            Obj("GameSceneChange", null, typeof(GameSceneChange));
            SpawnPoints();
            Obj("ChallengeStageCtrl", null, typeof(ChallegenStageCtrl));
            ChallengeNpc(stage, new Vector3(1f, 0f, 0f));
        }

        /// <summary>The choice screen: today's one to three tasks (icon and text) and agree / back.</summary>
        static GameObject ChallengeIntroUI()
        {
            GameObject ui = Obj("ChallengeIntroUI", null, typeof(RectTransform));
            Obj("name", ui.transform, typeof(TextMeshProUGUI));
            Transform intro = Obj("intro", Obj("intro", ui.transform).transform).transform;
            for (int i = 1; i <= 3; i++)
            {
                Transform task = Obj("intro_" + i, intro).transform;
                Obj("intro_icon", task, typeof(Image));
                Obj("intro_text", task, typeof(TextMeshProUGUI));
            }
            NpcChallengeIntroUI screen = ui.AddComponent<NpcChallengeIntroUI>();
            screen.menu_list = new List<GameObject>();
            foreach (string button in new[] { "Save", "Back" })
            {
                Transform b = Obj(button, ui.transform).transform;
                Obj("action_name", b, typeof(TextMeshProUGUI));
                screen.menu_list.Add(Obj("select", b, typeof(Image)));
            }
            return ui;
        }

        /// <summary>The task icons shown in the game UI while the challenge is on, with a tooltip.</summary>
        static GameObject ChallengeTips()
        {
            GameObject tips = Obj("ChallengeTips", null, typeof(RectTransform));
            for (int i = 1; i <= 3; i++)
                Obj("icon", Obj("icon_" + i, tips.transform).transform, typeof(Image));
            Obj("intro_text", Obj("intro", tips.transform).transform, typeof(TextMeshProUGUI));
            tips.AddComponent<ChallengeTipsUI>();
            return tips;
        }
    }
}
