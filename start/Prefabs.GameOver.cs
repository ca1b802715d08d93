using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The end of a run: in the game scenes' UI root the game-over menu, its animation, the blood
    /// edge and the tip boxes; the statistics scene (StatisticUI) with a card a player.
    /// </summary>
    public static partial class Prefabs
    {
        /// <summary>The game-over parts of the game scenes' UI root.</summary>
        static void GameOver(Transform menu, Transform game)
        {
            // Its RPCs address it as UI_Root/Menu_Canvas/GameOverMenu.
            GameOverMenu over = Obj("GameOverMenu", menu, typeof(GameOverMenu)).GetComponent<GameOverMenu>();
            GameObject restart = Obj("restart", over.transform, typeof(Image));
            KeyIcon(restart.transform);
            over.menuList = new List<GameObject> { restart };
            // The animation's end event slides the menu in.
            GameObject anim = Obj("GameOverAnim", menu, typeof(GameOverAnim));
            Anim(anim, "default", "gameOver:2@ShowOverMenu", "nextScene");
            anim.SetActive(false);
            GameObject edge = Obj("BloodEdg", game, typeof(RectTransform), typeof(BloodEdg));
            Obj("edg", edge.transform, typeof(RectTransform), typeof(Image));
            Obj("TipBoxMgr", game, typeof(TipBoxMgr));
        }

        /// <summary>The UI root of the statistics scene: four players' cards and the continue prompt.</summary>
        public static GameObject StatisticsUI() => Engine.BuildAsset(() =>
        {
            GameObject root = UIRoot(out Transform menu);
            // Its RPCs address it as UI_Root/StatisticsUI.
            StatisticsUI ui = Obj("StatisticsUI", root.transform, typeof(StatisticsUI)).GetComponent<StatisticsUI>();
            ui.personal_data_list = new List<PersonalStatisticsUI>();
            for (int i = 0; i < 4; i++)
            {
                PersonalStatisticsUI card = Obj("player_" + i, ui.transform, typeof(PersonalStatisticsUI)).GetComponent<PersonalStatisticsUI>();
                card.chara_index = i;
                foreach (string row in new[] { "kill_monster", "money", "souls", "damage", "received_damage", "time" })
                {
                    Transform r = Obj(row, card.transform).transform;
                    Text(row, r);
                    Text(row + "_text", r);
                }
                Obj("index_image", card.transform, typeof(Image));
                Obj("nightmare_image", card.transform, typeof(Image));
                ui.personal_data_list.Add(card);
            }
            ui.continues_btn = Obj("continue", ui.transform).transform;
            KeyIcon(ui.continues_btn);
            return root;
        });

        /// <summary>The camera's image effects, off until the camera control turns one on (the blur at a game over).</summary>
        public static void ImageEffects(GameObject cam)
        {
            foreach (System.Type effect in new[] { typeof(UnityStandardAssets.ImageEffects.BlurOptimized), typeof(UnityStandardAssets.ImageEffects.CameraMotionBlur),
                typeof(UnityStandardAssets.ImageEffects.TiltShift), typeof(UnityStandardAssets.ImageEffects.Twirl), typeof(UnityStandardAssets.ImageEffects.ScreenOverlay),
                typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration), typeof(UnityStandardAssets.ImageEffects.Fisheye) })
                ((Behaviour)cam.AddComponent(effect)).enabled = false;
        }

        /// <summary>An item's tip box (name, text, the key, a comparison with what the hero holds), left or right of the screen.</summary>
        static GameObject TipBox(string name)
        {
            GameObject box = Obj(name);
            foreach (string text in new[] { "intro", "name", "tip", "had_text" })
                Text(text, box.transform);
            Obj("index_image", box.transform, typeof(Image));
            KeySpriteUI key = Obj("key_image", box.transform, typeof(KeySpriteUI)).GetComponent<KeySpriteUI>();
            key.key_image = key.gameObject.AddComponent<Image>();
            Text("key_name", key.transform);
            Transform compare = Obj("CompareBox", box.transform).transform;
            foreach (string row in new[] { "Hp", "Atk", "Def", "Speed", "Critical", "CD" })
                Text("content", Obj(row, compare).transform);
            box.AddComponent<TipBox>().index_sprite_list = new List<Sprite> { Resources.Load<Sprite>("UI/Game/TipBox/index_1"), Resources.Load<Sprite>("UI/Game/TipBox/index_2"),
                Resources.Load<Sprite>("UI/Game/TipBox/index_3"), Resources.Load<Sprite>("UI/Game/TipBox/index_4") };   // the number of the player it shows
            return box;
        }

        /// <summary>The tip boxes the tip box manager loads for each language: left and right (one or
        /// two players), and one a player (three or four, "_PVP").</summary>
        static void RegisterTipBoxes()
        {
            for (int i = 0; i < (int)GameLanguage.None; i++)
                foreach (string side in new[] { "Left", "Right", "_PVP" })
                {
                    string path = "UI/Game/TipBox/TipBox" + side + "_" + (GameLanguage)i;
                    Resources.Register(path, () => TipBox(path));
                }
        }

        /// <summary>The icon of the key that confirms.</summary>
        static void KeyIcon(Transform parent)
        {
            KeySpriteUI key = Obj("key", parent, typeof(KeySpriteUI)).GetComponent<KeySpriteUI>();
            key.key_image = key.gameObject.AddComponent<Image>();
            Text("key_name", key.transform);
        }
    }

    public static partial class Scenes
    {
        /// <summary>The statistics after a game over: its controller spawns the UI root and shows the cards.</summary>
        static void Statistics()
        {
            Camera();
            Obj("StatisticsCtrl", null, typeof(StatisticsCtrl)).GetComponent<StatisticsCtrl>().ui_statistics_list = PerLanguage(Prefabs.StatisticsUI());
        }
    }
}
