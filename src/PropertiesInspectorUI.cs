/*
 * Displays a hero's stats page: localized attribute labels, value texts with the bonus over the
 * base value in parentheses, and two equipment slots whose intro panel grows taller for long text.
 * Init caches the children by path. Show activates the panel and calls UpdateInspector, which
 * fills every field from hero.propertiesInspector, hero.Attribute and the equipment, then ends
 * with ShowSelectedItem for the slot picked by equipSelected_index. HandleInput scrolls through
 * four rows with Up and Down and toggles between the two equipment slots with Left and Right.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace Solvenex
{
    public class PropertiesInspectorUI : MonoBehaviour
    {
        /// <summary>
        /// Entry i labels attribute_text_list[i], so it must follow Init's order (Hp, Attack,
        /// Defend, Speed, Critical, Armour, Weapon, Skill, CD) and have at least nine entries.
        /// </summary>
        public List<DictionaryOfGameLanguageAndString> attribute_string_list;
        List<TextMeshProUGUI> attribute_text_list;

        TextMeshProUGUI hp_text;
        TextMeshProUGUI defend_text;
        TextMeshProUGUI attack_text;
        TextMeshProUGUI critical_text;
        TextMeshProUGUI weapon_text;
        TextMeshProUGUI skill_text;
        TextMeshProUGUI cd_text;
        TextMeshProUGUI armour_text;
        TextMeshProUGUI speed_text;
        Scrollbar scrollBar;
        /// <summary>
        /// Scroll row, clamped to 0 through 3 in HandleInput.
        /// </summary>
        int current_row;

        RectTransform rectTransform;
        Vector2 tar_pos = new Vector2(0, -215);
        Vector2 far_pos = new Vector2(0, 20000);

        TextMeshProUGUI intro_text;
        TextMeshProUGUI item_name_text;
        UIItemUnit weapon_unit;
        UIItemUnit armor_unit;
        /// <summary>
        /// A value of 1 selects the weapon slot, and any other value, including the starting 0,
        /// selects the armor slot.
        /// </summary>
        int equipSelected_index;
        Transform selected_sprite;

        /// <summary>
        /// The heights added per extra intro line, to the text box and to the background
        /// respectively.
        /// </summary>
        float fontSize = 24.0f;
        float bgSize = 25.5f;
        Vector2 default_intro_size = new Vector2(370.0f, 140.0f);
        Vector2 default_intro_bg_size = new Vector2(410.0f, 200.0f);
        RectTransform intro_bg;
        RectTransform intro_text_rectTransform;


        private void Awake()
        {
        }

        public void Init()
        {
            scrollBar = transform.Find("Scrollbar").GetComponent<Scrollbar>();
            hp_text = transform.Find("scroll_rect/grid/Hp/content").GetComponent<TextMeshProUGUI>();
            attack_text = transform.Find("scroll_rect/grid/Attack/content").GetComponent<TextMeshProUGUI>();
            defend_text = transform.Find("scroll_rect/grid/Defend/content").GetComponent<TextMeshProUGUI>();
            critical_text = transform.Find("scroll_rect/grid/Critical/content").GetComponent<TextMeshProUGUI>();
            weapon_text = transform.Find("scroll_rect/grid/Weapon/content").GetComponent<TextMeshProUGUI>();
            skill_text = transform.Find("scroll_rect/grid/Skill/content").GetComponent<TextMeshProUGUI>();
            cd_text = transform.Find("scroll_rect/grid/CD/content").GetComponent<TextMeshProUGUI>();
            armour_text = transform.Find("scroll_rect/grid/Armour/content").GetComponent<TextMeshProUGUI>();
            speed_text = transform.Find("scroll_rect/grid/Speed/content").GetComponent<TextMeshProUGUI>();

            // This order differs from the content fields above and is what attribute_string_list
            // is matched against.
            attribute_text_list = new List<TextMeshProUGUI>();
            attribute_text_list.Add(transform.Find("scroll_rect/grid/Hp/name").GetComponent<TextMeshProUGUI>());
            attribute_text_list.Add(transform.Find("scroll_rect/grid/Attack/name").GetComponent<TextMeshProUGUI>());
            attribute_text_list.Add(transform.Find("scroll_rect/grid/Defend/name").GetComponent<TextMeshProUGUI>());
            attribute_text_list.Add(transform.Find("scroll_rect/grid/Speed/name").GetComponent<TextMeshProUGUI>());
            attribute_text_list.Add(transform.Find("scroll_rect/grid/Critical/name").GetComponent<TextMeshProUGUI>());
            attribute_text_list.Add(transform.Find("scroll_rect/grid/Armour/name").GetComponent<TextMeshProUGUI>());
            attribute_text_list.Add(transform.Find("scroll_rect/grid/Weapon/name").GetComponent<TextMeshProUGUI>());
            attribute_text_list.Add(transform.Find("scroll_rect/grid/Skill/name").GetComponent<TextMeshProUGUI>());
            attribute_text_list.Add(transform.Find("scroll_rect/grid/CD/name").GetComponent<TextMeshProUGUI>());

            intro_text = transform.Find("intro_obj/intro").GetComponent<TextMeshProUGUI>();
            item_name_text = transform.Find("intro_obj/name").GetComponent<TextMeshProUGUI>();
            intro_bg = transform.Find("intro_obj/bg").GetComponent<RectTransform>();
            intro_text_rectTransform = intro_text.GetComponent<RectTransform>();

            weapon_unit = transform.Find("scroll_rect/grid/Equip/weapon").GetComponent<UIItemUnit>();
            armor_unit = transform.Find("scroll_rect/grid/Equip/armor").GetComponent<UIItemUnit>();
            weapon_unit.broadcast_obj = gameObject;
            armor_unit.broadcast_obj = gameObject;
            selected_sprite = transform.Find("scroll_rect/grid/Equip/selected_sprite");

            rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Fills the intro from the selected equipment slot, resizes the intro box to fit the text,
        /// and then moves the highlight.
        /// </summary>
        void ShowSelectedItem()
        {
            UIItemUnit unit = null;
            if (equipSelected_index == 1)
            {
                unit = weapon_unit;
            }
            else
            {
                unit = armor_unit;
            }

            if (unit.GetItem() != null)
            {
                string intro_content = unit.GetItem().GetIntro().Replace("\\n", "\n");
                intro_text.text = intro_content.Replace("\\n", "\n");
                item_name_text.text = unit.GetItem().GetItemName();
            }
            else
            {
                intro_text.text = string.Empty;
                item_name_text.text = string.Empty;
            }


            // The character count that fits before growing: 150, or 60 for Simplified Chinese and
            // Japanese.
            int maxWidthFontCount = 150;
            if (GameSettingMgr.singleton.language == GameLanguage.SimplifiedChinese || GameSettingMgr.singleton.language == GameLanguage.Japanese)
            {
                maxWidthFontCount = 60;
            }

            if (intro_text.text.Length > maxWidthFontCount)
            {
                int differentLength = intro_text.text.Length - maxWidthFontCount;
                float oneLineFontLength = 35.0f;
                if (GameSettingMgr.singleton.language == GameLanguage.SimplifiedChinese || GameSettingMgr.singleton.language == GameLanguage.Japanese)
                {
                    oneLineFontLength = 20.0f;
                }

                // For example, a 200-character English intro is 50 over, and 50 / 35 truncates to
                // 1, plus 1 gives 2 extra lines. The background then becomes 200 + 2*25.5 + 10 =
                // 261 tall and the text box 140 + 2*24 + 7 = 195.
                int moreLineCount = (int)(differentLength / oneLineFontLength) + 1;
                Vector2 intro_bg_sizeDelta = default_intro_bg_size;
                intro_bg_sizeDelta.y = intro_bg_sizeDelta.y + (float)moreLineCount * bgSize + 10;
                intro_bg.sizeDelta = intro_bg_sizeDelta;

                Vector2 intro_size = default_intro_size;
                intro_size.y = intro_size.y + (float)moreLineCount * fontSize + 7;
                intro_text_rectTransform.sizeDelta = intro_size;

            }
            else
            {
                intro_bg.sizeDelta = default_intro_bg_size;
                intro_text_rectTransform.sizeDelta = default_intro_size;
            }

            // The unit's position is read now, but the highlight moves only at the end of the
            // frame.
            StartCoroutine(WaitToShowSelected(unit.transform.position));
        }

        IEnumerator<WaitForEndOfFrame> WaitToShowSelected(Vector3 pos)
        {
            yield return new WaitForEndOfFrame();
            selected_sprite.transform.position = pos;
        }
        void ItemBeSelected(int selected_index)
        {
            equipSelected_index = selected_index;
            ShowSelectedItem();
        }

        public void UpdateInspector(Hero hero)
        {
            // Labels are re-localized on every update, so a language change shows up the next time
            // the panel opens.
            for (int i = 0; i < attribute_text_list.Count; i++)
            {
                attribute_text_list[i].text = attribute_string_list[i][GameSettingMgr.singleton.language];
            }

            // The bonus is max HP over base HP: CurrentHp 80, maxHp 120 and base 100 give "80 /
            // 120(+20)", while a zero bonus shows "(0)" and a negative one shows "(-5)".
            int hp_add = hero.propertiesInspector.maxHp -hero.Attribute.HP;
            hp_text.text = hero.propertiesInspector.CurrentHp + " / " + hero.propertiesInspector.maxHp + (hp_add > 0 ? "(+" + hp_add : "(" + hp_add) + ")";

            int attack_add = (int)hero.propertiesInspector.attack  - (int)hero.Attribute.Attack;
     
            // The fraction of max HP that is missing; ratioStrength is twice that as a percentage,
            // so 30/100 HP gives 0.7 and then 70*2 = 140.
            float hp_percentage = (hero.propertiesInspector.maxHp - hero.propertiesInspector.CurrentHp) * 1.0f / hero.propertiesInspector.maxHp;

            int ratioStrength = Mathf.RoundToInt(hp_percentage * 100.0f) * 2;

            string attackCalculateStr = (attack_add > 0 ? "(+" + attack_add : "(" + attack_add) + ")";

            string strengthStr = string.Empty;

            // The red "(+140%)" style suffix appears only while the Sacrifice daily task check
            // passes.
            if (DailyTaskMgr.Instance.CheckDailyTask(DailyTaskMgr.DailyTaskType.Sacrifice))
            {
                strengthStr = "<color=#F11C1CFF>(+" + ratioStrength + "%)</color>";
            }

            attack_text.text = (int)hero.propertiesInspector.attack + attackCalculateStr + strengthStr;

            int defence_add = (int)hero.propertiesInspector.defence - (int)hero.Attribute.Defence;
            defend_text.text = hero.propertiesInspector.defence + (defence_add > 0 ? "(+" + defence_add : "(" + defence_add) + ")";

            int critical_add = (int)hero.propertiesInspector.critical - (int)hero.Attribute.Critical;
            // The shown critical value is clamped to 0 through 100, but the bonus is not: critical
            // 120 with base 20 shows "100%(+100%)".
            int critical_itendity = (int)hero.propertiesInspector.critical > 0 ? (int)hero.propertiesInspector.critical : 0;
            if (critical_itendity > 100)
            {
                critical_itendity = 100;
            }
            string critical_add_string = critical_add > 0 ? "+" + critical_add : critical_add.ToString();
            critical_text.text = critical_itendity + "%(" + critical_add_string + "%)";

            // The percentage above a factor of 1, capped at 40 with no lower bound: 1.25 gives
            // "+25", and 1.6 gives 60, which becomes 40.
            int moveSpeed_factor = (int)((hero.moveSpeed_factor - 1) * 100);
            if (moveSpeed_factor > 40)
            {
                moveSpeed_factor = 40;
            }
            string moveSpeed_factor_string = moveSpeed_factor > 0 ? "+" + moveSpeed_factor : moveSpeed_factor.ToString();

            // Sums the Speed attribute of whichever of the weapon and armor are equipped.
            int equip_speed = 0;
            if (null != hero.Weapon)
            {
                equip_speed += hero.Weapon.getValueForAttrType(Equipment.EquipAttributeType.Speed, false, true);
            }
            if (null != hero.Armor)
            {
                equip_speed += hero.Armor.getValueForAttrType(Equipment.EquipAttributeType.Speed, false, true);
            }
            string equip_speed_string = equip_speed > 0 ? "+" + equip_speed : equip_speed.ToString();
            // Move speed is scaled by 10 and rounded up: 3.52 gives 36, shown for example as
            // "36(+2)(+25%)".
            speed_text.text = Mathf.CeilToInt(hero.MoveSpeed * 10.0f).ToString() + "(" + equip_speed_string + ")(" + moveSpeed_factor_string + "%)";
            if (hero.Weapon != null)
            {
                weapon_text.text = hero.Weapon.GetItemName();
            }
            else
            {
                weapon_text.text = string.Empty;
            }
            if (hero.Armor != null)
            {
                armour_text.text = hero.Armor.GetItemName();
            }
            else
            {
                armour_text.text = string.Empty;
            }
            if (hero.Skill != null)
            {
                skill_text.text = hero.Skill.GetSkillName;
            }
            else
            {
                skill_text.text = string.Empty;
            }
            // Time charges show seconds and Damage charges show damage; any other charge type
            // shows only the reduction suffix.
            if (hero.Skill != null)
            {
                string CDT_Source = string.Empty;

                switch (hero.Skill.chargeType)
                {
                    case ActionInfo.ChargeType.Time:
                        CDT_Source = hero.Skill.MaxChargeValue + " s";
                        break;
                    case ActionInfo.ChargeType.Damage:
                        CDT_Source = (hero.Skill.MaxChargeValue)+ " damage";
                        break;
                    default:
                        break;
                }  
                cd_text.text = CDT_Source + "(-" + hero.CD_Reduction +"%)";
            }
            else
            {
                cd_text.text = string.Empty;
            }
            // Equipment slots always show a stack of 1.
            weapon_unit.SetItem(hero.Weapon, 1);
            armor_unit.SetItem(hero.Armor, 1);


            ShowSelectedItem();
        }
        public void HandleInput(InputController.KeyType input)
        {
            switch (input)
            {
                case InputController.KeyType.Up:
                    current_row--;
                    if (current_row < 0)
                    {
                        current_row = 0;
                    }
                    // Maps row 0 to 3 onto the scrollbar from 1 (top) to 0, so row 1 gives about
                    // 0.667.
                    scrollBar.value = 1 - current_row / 3.0f;
                    break;
                case InputController.KeyType.Down:
                    current_row++;
                    if (current_row > 3)
                    {
                        current_row = 3;
                    }
                    scrollBar.value = 1 - current_row / 3.0f;
                    break;
                case InputController.KeyType.Left:
                    // Left and Right both flip between 0 and 1; from any other value, Left gives 0
                    // and Right gives (value + 1) % 2.
                    if (equipSelected_index == 0)
                    {
                        equipSelected_index = 1;
                    }
                    else
                    {
                        equipSelected_index = 0;
                    }
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.Right:
                    equipSelected_index = (equipSelected_index + 1) % 2;
                    ShowSelectedItem();
                    break;
                default:
                    break;
            }
        }

        public void Show(Hero h)
        {
            // Activates the panel before filling it, so the coroutine started in ShowSelectedItem
            // can run.
            gameObject.SetActive(true);
            rectTransform.anchoredPosition = tar_pos;
            UpdateInspector(h);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            rectTransform.anchoredPosition = far_pos;
        }
    }
}
