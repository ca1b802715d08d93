using System.Collections.Generic;
using Solvenex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The prefabs of the game HUD that the game loads from Resources: a hero's status panel (health,
    /// money, souls, bag, properties) and its revive overlay.
    /// </summary>
    static class Hud
    {
        public static void Register()
        {
            // One panel path is registered per language below GameLanguage.None, so None gets
            // none. Every path uses the same builder.
            for (int i = 0; i < (int)GameLanguage.None; i++)
                Resources.Register("UI/Game/character_info_" + (GameLanguage)i, CharacterInfo);
            Resources.Register("UI/Game/ReviveUI", ReviveUI);
        }

        /// <summary>A hero's status panel.</summary>
        static GameObject CharacterInfo()
        {
            UICharacterStatus info = Obj("character_info", null, typeof(RectTransform), typeof(UICharacterStatus)).GetComponent<UICharacterStatus>();
            info.skill_bar_sprite = new List<Sprite> { Resources.Load<Sprite>("UI/Game/skill_bar") };
            Transform status = Obj("status", info.transform).transform;
            Obj("head_portrait", status);
            foreach (string image in new[] { "hp_bar", "whiteHP_bar", "skill_cover", "money_image", "soul_image", "bg_outline" })
                Obj(image, status).AddComponent<Image>();
            foreach (string text in new[] { "hp_text", "money_text", "soul_text" })
                Text(text, status).text = "0";
            Obj("Nightmare", status);
            Obj("ForMetrial", status, typeof(SpriteRenderer));
            CharacterStatusDialog dialog = Obj("Dialog", status, typeof(RectTransform), typeof(CharacterStatusDialog)).GetComponent<CharacterStatusDialog>();
            dialog.bgTransform = dialog.GetComponent<RectTransform>();
            Obj("content", dialog.transform, typeof(Text));
            // The owner's bag has 5 slots and the other bag has 6.
            Bag("Bag_Owner", status, 5);
            Bag("Bag_Other", status, 6);

            Transform properties = Obj("properties", info.transform, typeof(RectTransform), typeof(PropertiesUI)).transform;
            PropertiesInspectorUI inspector = Obj("PropertiesInspector", properties, typeof(RectTransform), typeof(PropertiesInspectorUI)).GetComponent<PropertiesInspectorUI>();
            // One label is added per row, in row order, so label i names row i of the nine: Hp
            // through CD.
            inspector.attribute_string_list = new List<DictionaryOfGameLanguageAndString>();
            Obj("Scrollbar", inspector.transform, typeof(Scrollbar));
            Transform grid = Obj("grid", Obj("scroll_rect", inspector.transform).transform).transform;
            foreach (string attribute in new[] { "Hp", "Attack", "Defend", "Speed", "Critical", "Armour", "Weapon", "Skill", "CD" })
            {
                Transform row = Obj(attribute, grid).transform;
                Text("name", row);
                Text("content", row);
                // The class's own Text(string, Transform) hides the Build.Text imported with using
                // static. Because of this, the one-argument form must be written as Build.Text.
                inspector.attribute_string_list.Add(Build.Text(attribute));
            }
            Transform equip = Obj("Equip", grid).transform;
            ItemUnit("weapon", equip);
            ItemUnit("armor", equip);
            Obj("selected_sprite", equip);
            Intro(inspector.transform, "intro", "name");

            ItemInspectorUI items = Obj("ItemInspector", properties, typeof(RectTransform), typeof(ItemInspectorUI)).GetComponent<ItemInspectorUI>();
            // Build.Text is qualified for the same reason as the attribute labels above.
            items.press_string = Build.Text("Press");
            items.action_1_string = Build.Text("Use");
            items.action_2_string = Build.Text("Discard");
            Obj("item_list", items.transform);
            Obj("selected_sprite", items.transform);
            Transform itemIntro = Intro(items.transform, "intro", "press_text", "action_1", "action_2");
            KeySprite("key_image_1", itemIntro);
            KeySprite("key_image_2", itemIntro);

            Transform treasures = Obj("TreatureInspector", properties, typeof(RectTransform), typeof(TreatureInspectorUI)).transform;
            Transform scroll = Obj("scroll_rect", treasures).transform;
            Obj("grid", scroll, typeof(RectTransform));
            Obj("selected_sprite", scroll);
            Obj("ScrollBar", treasures, typeof(Scrollbar));
            Intro(treasures, "intro");
            return info.gameObject;
        }

        /// <summary>The overlay shown over a fallen hero while a teammate can save it.</summary>
        static GameObject ReviveUI()
        {
            ReviveUI revive = Obj("ReviveUI", null, typeof(RectTransform), typeof(ReviveUI)).GetComponent<ReviveUI>();
            // The arrow is a child of tips_ui, not of the overlay itself.
            Obj("arrow", Obj("tips_ui", revive.transform).transform);
            // The fallen hero's outline, drawn with the outline material in the saver's colour.
            GameObject outline = Obj("outline", revive.transform);
            outline.AddComponent<Image>().sprite = Resources.Load<Sprite>("UI/Game/revive_outline");
            // The outline's material comes from Resources. A missing asset leaves it null.
            outline.AddComponent<SpriteOutline>().material = Resources.Load<Material>("Materials/SpriteOutline");
            Transform saving = Obj("saving_ui", revive.transform).transform;
            revive.activeArea = Obj("activeArea", saving, typeof(RectTransform));
            revive.stateArrow = Obj("stateArrow", saving, typeof(RectTransform));
            return revive.gameObject;
        }

        /// <summary>A bag of item slots, each with its icon and count, and the intro of the item chosen.</summary>
        static void Bag(string name, Transform parent, int slots)
        {
            BagUI bag = Obj(name, parent, typeof(BagUI)).GetComponent<BagUI>();
            bag.item_list = new List<UIBagItemUnit>();
            for (int i = 0; i < slots; i++)
            {
                UIBagItemUnit unit = Obj("item_" + i, bag.transform, typeof(UIBagItemUnit)).GetComponent<UIBagItemUnit>();
                unit.bg_sprite = Obj("bg", unit.transform).AddComponent<Image>();
                unit.icon_sprite = Obj("icon", unit.transform).AddComponent<Image>();
                unit.num_text = Text("Text", unit.transform);
                // Every slot loads the same transparent sprite.
                unit.transparent = Resources.Load<Sprite>("UI/Game/transparent");
                bag.item_list.Add(unit);
            }
            Text("ItenIntro", bag.transform);
            // Each bag is built inactive and stays hidden until something shows it.
            bag.gameObject.SetActive(false);
        }

        static UIItemUnit ItemUnit(string name, Transform parent)
        {
            UIItemUnit unit = Obj(name, parent, typeof(UIItemUnit)).GetComponent<UIItemUnit>();
            unit.icon_sprite = Obj("icon", unit.transform).AddComponent<Image>();
            Text("num", unit.transform);
            return unit;
        }

        static Transform Intro(Transform parent, params string[] texts)
        {
            Transform intro = Obj("intro_obj", parent).transform;
            Obj("bg", intro, typeof(RectTransform));
            foreach (string text in texts)
                Text(text, intro);
            return intro;
        }

        static KeySpriteUI KeySprite(string name, Transform parent)
        {
            KeySpriteUI key = Obj(name, parent, typeof(KeySpriteUI)).GetComponent<KeySpriteUI>();
            key.key_image = key.gameObject.AddComponent<Image>();
            Text("key_name", key.transform);
            return key;
        }

        /// <summary>
        /// This hides Build.Text inside Hud, so the one-argument Build.Text must be named in full
        /// here.
        /// </summary>
        static TextMeshProUGUI Text(string name, Transform parent) => Obj(name, parent).AddComponent<TextMeshProUGUI>();
    }
}
