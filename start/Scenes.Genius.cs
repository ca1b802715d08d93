using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>The talent screen (scene GeniusUI): its controller, the first-death animation and the talent UI root.</summary>
    public static partial class Scenes
    {
        static void Genius()
        {
            Camera();
            Obj("GeniusSceneCtrl", null, typeof(GeniusSceneCtrl)).GetComponent<GeniusSceneCtrl>().ui_genius_list = PerLanguage(Prefabs.GeniusUI());
            // Played once, on the first death of a record; its end event opens the talent UI.
            GameObject firstDeath = Obj("firstDeathAnim", null, typeof(FirstDeathAnimCtrl));
            Anim(firstDeath, "firstDeathAnim:2@AnimEnd");
            GameObject text = Obj("text", firstDeath.transform);
            text.SetActive(false);
            firstDeath.GetComponent<FirstDeathAnimCtrl>().text_list = PerLanguage(text);
        }
    }

    public static partial class Prefabs
    {
        /// <summary>Cells of the four talent grids, in the order of GeniusUI's menu indices: 0-5, 6-23, 24-26, 27-30.</summary>
        static readonly int[] geniusGridCells = { 6, 18, 3, 4 };

        /// <summary>The UI root of the talent screen: the four grids (child 0 a title, then one cell a talent),
        /// souls, level, the selected talent's texts, the exit entry (menu index 31) and the ready list.</summary>
        public static GameObject GeniusUI() => Engine.BuildAsset(() =>
        {
            GameObject root = UIRoot(out Transform menu);
            GameObject go = Obj("GeniusUI", menu);
            Transform t = go.transform;
            Text("level", Obj("level_text", t).transform);
            Text("soul", Obj("soul_text", t).transform);
            Transform intro = Obj("intro", t).transform;
            foreach (string name in new[] { "name", "intro", "price_text", "price" })
                Text(name, intro);
            Text("countdown_text", t);
            Obj("player_name", t).AddComponent<Image>();
            Transform ready = Obj("ReadyPlayerList", t).transform;
            for (int i = 0; i < 4; i++)
                Text("ready_text", Obj("player_" + i, ready).transform);
            GameObject readyTips = Obj("ready_tips", t);
            Text("tips_text", readyTips.transform);
            Text("countdown_text", readyTips.transform);

            var cells = new List<GameObject>();
            Transform grids = Obj("genius_list", t).transform;
            for (int g = 0; g < geniusGridCells.Length; g++)
            {
                Transform grid = Obj("tree_" + g, grids).transform;
                Obj("title", grid);
                for (int c = 0; c < geniusGridCells[g]; c++)
                {
                    GeniusUnitUI unit = Obj("genius_" + c, grid, typeof(GeniusUnitUI)).GetComponent<GeniusUnitUI>();
                    unit.icon = Obj("icon", unit.transform).AddComponent<Image>();
                    unit.bg = Obj("bg", unit.transform).AddComponent<Image>();
                    unit.line = Obj("line", unit.transform).AddComponent<Image>();
                    unit.level_text = Text("level", unit.transform);
                    unit.icon_sprite = Resources.Load<Sprite>("UI/Genius/genius_" + g + "_" + c);
                    unit.question_sprite = Resources.Load<Sprite>("UI/Genius/question");
                    cells.Add(unit.gameObject);
                }
            }
            GameObject exit = Obj("select", Obj("exit", t, typeof(Image)).transform);
            cells.Add(exit);

            Transform talk = Obj("EvilTalk", t, typeof(EvilTalk)).transform;
            Text("Text", talk);

            GeniusUI ui = go.AddComponent<GeniusUI>();
            ui.menu_list = cells;
            ui.player_sprite_list = new List<Sprite>();
            for (int i = 0; i < 4; i++)
                ui.player_sprite_list.Add(Resources.Load<Sprite>("UI/Record/player_" + (i + 1)));
            ui.evilTalk = talk.GetComponent<EvilTalk>();
            ui.ready_tips_obj = readyTips;
            ui.key_tips_ui_list = new List<KeyTipsUI> { KeyTips("confirm_tips", t, InputController.KeyType.PickUp), KeyTips("finish_tips", t, InputController.KeyType.EXIT) };
            return root;
        });
    
        /// <summary>A yes/no question: its text and the two answers, each with the marker shown when it is chosen.</summary>
        static SameKeyTips YesNo(SameKeyTips tips)
        {
            Text("tips_str", tips.transform);
            foreach (string answer in new[] { "no_text", "yes_text" })
                Text("Text", Obj(answer, tips.transform, typeof(Image)).transform);
            tips.gameObject.SetActive(false);
            return tips;
        }
    }
}
