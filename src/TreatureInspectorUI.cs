/*
 * Shows a hero's passive items as a four-column grid in a scroll view, moves a selection box with
 * direction keys or clicks, and sizes an intro panel to fit the selected item's text. Init must
 * run first, since it caches every child reference. Show rebuilds the grid to match the bag and
 * resets the selection to index 0 with rows 1 to 3 visible. HandleInput and ItemBeSelected both
 * change index and then call ShowSelectedItem, which refreshes the intro and shifts the
 * top_row/last_row window. LateUpdate keeps the selection sprite on the selected cell every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

namespace Solvenex
{
    public class TreatureInspectorUI : MonoBehaviour
    {
        private DDSystem ddSystem;

        /*** 背包道具列表 ***/
        Transform item_list;

        /*** 当前选择的道具 ***/
        private int index;

        /*** 道具选中框 ***/
        Transform selected_sprite;

        /*** 背包中道具的数量 ***/
        private int item_list_size;

        /*** 一页可见的道具数 ***/
        private const int per_list_num = 4;

        /*** 一页包含的行数 ***/
        private const int row_num = 3;

        /*** 介绍显示的GameObject ***/
        GameObject intro_obj;
        /*** 介绍的背景 ***/
        RectTransform intro_bg;
        /*** 介绍的RectTransform ***/
        RectTransform intro_text_rectTransform;
        /*** 介绍的框 ***/
        private TextMeshProUGUI intro_text;

        /*** 介绍文本框的默认大小 ***/
        private Vector2 default_intro_size = new Vector2(376, 140);
        /*** 介绍背景框的默认大小 ***/
        private Vector2 default_intro_bg_size = new Vector2(410, 170);
        /*** 一个字的大小 ***/
        private float fontSize = 24;
        /*** 一行高度 ***/
        private float bgSize = 25.5f;

        /*** 道具间距 ***/
        private const float item_size = 94;

        /*** ScrollBar ***/
        private Scrollbar scrollBar;

        /*** ScrollBar上，顶部的行编号 ***/
        private int top_row;

        /*** ScrollBar上，底部的行编号 ***/
        private int last_row;

        /*** 秘宝界面显示的位置 ***/
        private Vector2 tar_pos = new Vector2(0, -215);

        /*** 秘宝界面隐藏的位置 ***/
        private Vector2 far_pos = new Vector2(0, 20000);

        /*** ScrollRect的最高位置 ***/
        private float top_y = 220;

        /*** ScrollRect的最低位置 ***/
        private float buttom_y = -50;

        /*** 本组件的RectTransform ***/
        private RectTransform rectTransform;

        private void Awake()
        {
            StartCoroutine(GetTopYButtomY());
        }

        /// <summary>
        /// After two frames have ended, replaces the bounds ItemBeSelected uses: 220 and -50
        /// before, 150 and -150 after, giving 100-unit row bands.
        /// </summary>
        private IEnumerator GetTopYButtomY()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            top_y = 150;
            buttom_y = -150;
        }

        public void Init()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            item_list = transform.Find("scroll_rect/grid");
            scrollBar = transform.Find("ScrollBar").GetComponent<Scrollbar>();
            selected_sprite = transform.Find("scroll_rect/selected_sprite");
            intro_obj = transform.Find("intro_obj").gameObject;
            intro_bg = intro_obj.transform.Find("bg").GetComponent<RectTransform>();
            intro_text = intro_obj.transform.Find("intro").GetComponent<TextMeshProUGUI>();
            intro_text_rectTransform = intro_text.GetComponent<RectTransform>();

            rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// 秘宝UI被激活时，玩家操作处理函数
        /// </summary>
        public void HandleInput(InputController.KeyType input)
        {
            // An empty bag ignores all input, so index never points at a missing cell.
            if(item_list_size <= 0)
            {
                return;
            }
            switch (input)
            {
                case InputController.KeyType.Up:
                    if (index >= per_list_num)
                    {
                        index -= per_list_num;
                    }
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.Down:
                    // Down moves only if an item exists a full row below: with 10 items, index 5
                    // goes to 9, while index 6 stays because 10 - 6 is not above 4.
                    if (item_list_size - index > per_list_num)
                    {
                        index += per_list_num;
                    }
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.Left:
                    // Left at index 0 wraps to the end of the first row: index 3 when there are
                    // four or more items, otherwise the last item (index 2 of 3). Elsewhere it
                    // decrements, so from a row start it lands on the previous row's end.
                    if(index == 0)
                    {
                        int left = item_list_size % per_list_num;
                        if(item_list_size >= per_list_num)
                        {
                            index = per_list_num - 1;
                        }
                        else
                        {
                            index = left - 1;
                        }
                    }
                    else
                    {
                        index--;
                    }
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.Right:
                    // Right on the last item wraps to the start of its row: with 10 items, left is
                    // 2 and index 9 becomes 8; with 8 items, left is 0 and index 7 becomes 4.
                    if(index == item_list_size - 1)
                    {
                        int left = item_list_size % per_list_num;
                        if(left != 0)
                        {
                            index -= left - 1;
                        }
                        else
                        {
                            index -= per_list_num - 1;
                        }
                    }
                    else
                    {
                        index++;
                    }
                    ShowSelectedItem();
                    break;
            }
        }

        /// <summary>
        /// Needs index below the grid's child count, since it reads the cell at index.
        /// </summary>
        private void ShowSelectedItem()
        {
            //显示选择道具的信息（使用介绍框）
            Item item = item_list.GetChild(index).GetComponent<UIItemUnit>().GetItem();
            if(item == null)
            {
                intro_obj.SetActive(false);
            }
            else
            {
                intro_obj.SetActive(true);
                // Literal backslash-n pairs in the intro become real line breaks.
                intro_text.text = item.GetIntro(null).Replace("\\n", "\n");
                //根据道具介绍的长度，调整介绍框的大小使其合适
                float limit_length = 150;
                if(GameSettingMgr.singleton.language == GameLanguage.SimplifiedChinese || GameSettingMgr.singleton.language == GameLanguage.Japanese)
                {
                    limit_length = 60;
                }
                if (intro_text.text.Length > limit_length)
                {
                    float get_longer_length = intro_text.text.Length - limit_length;
                    float limit_char_num = 35;
                    if(GameSettingMgr.singleton.language == GameLanguage.SimplifiedChinese || GameSettingMgr.singleton.language == GameLanguage.Japanese)
                    {
                        limit_char_num = 20;
                    }
                    // Extra lines are the overflow divided by characters per line, plus one. A
                    // 220-character English intro is 70 over the limit, and 70 / 35 = 2, plus 1
                    // gives 3 lines. The background then grows to 170 + 3 × 25.5 + 10 = 256.5 and
                    // the text box to 140 + 3 × 24 + 7 = 219.
                    int get_longer_font_height = (int)(get_longer_length / limit_char_num) + 1;

                    Vector2 bgV = default_intro_bg_size;
                    bgV.y += get_longer_font_height * bgSize + 10;
                    intro_bg.sizeDelta = bgV;

                    Vector2 textV = default_intro_size;
                    textV.y += get_longer_font_height * fontSize + 7;
                    intro_text_rectTransform.sizeDelta = textV;
                }
                else
                {
                    // Short intros restore the default sizes, undoing growth from an earlier,
                    // longer item.
                    intro_bg.sizeDelta = default_intro_bg_size;
                    intro_text_rectTransform.sizeDelta = default_intro_size;
                }
            }

            selected_sprite.gameObject.SetActive(true);

            // 以下是 Scroll View 滚动相关
            int current_row = index / 4 + 1;//计算出当前行数
            int total_row = (item_list_size - 1) / 4 + 1;//计算出总行数
            // Rows are 1-based and four items wide: 13 items give (12 / 4) + 1 = 4 rows, with
            // index 12 in row 4.
            if (total_row > row_num)//当总行数大于一页可见行数时，应当启用滚动功能
            {
                scrollBar.gameObject.SetActive(true);
                // The window shifts by a single row, which is enough because every key move
                // changes the row by at most one; ItemBeSelected sets the window itself before
                // calling here.
                if (current_row < top_row || current_row > last_row)//当选择的道具不在可见栏内是，ScrollRect应当滚动一行
                {
                    if (current_row < top_row)
                    {
                        top_row--;
                        last_row--;
                    }
                    else
                    {
                        top_row++;
                        last_row++;
                    }
                }
                // With 5 rows in total, last_row 3 gives 1 - 0/2 = 1 and last_row 5 gives 1 - 2/2
                // = 0, so each shift moves the bar by 0.5.
                scrollBar.value = 1 - (float)(last_row - row_num) / (total_row - row_num);
            }
            else
            {
                scrollBar.gameObject.SetActive(false);
            }
            //——以上
        }

        /// <summary>
        /// 显示道具列表，负责道具列表的刷新
        /// </summary>
        /// <param name="h">要显示其道具的英雄</param>
        public void Show(Hero h)
        {
            if(null == ddSystem)
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(h.NetId);
            // With no bag for the hero, the panel is neither shown nor refreshed.
            if(bagSystem == null)
            {
                return;
            }
            gameObject.SetActive(true);
            rectTransform.anchoredPosition = tar_pos;

            item_list_size = bagSystem.passive_props.Count;
            int equips_list_len = bagSystem.passive_props.Count;
            int list_len = item_list.childCount;
            // A positive delta means surplus cells and a negative one means missing cells: 6 cells
            // for 4 items destroys cells 4 and 5, while 2 cells for 4 items adds two prefabs named
            // after the current language.
            int delta = list_len - item_list_size;
            /* 以下负责面板的数量匹配，通过面板叠加实现 */
            if (delta < 0)
            {
                for (int i = 0; i < Math.Abs(delta); i++)
                {
                    string lan = GameSettingMgr.singleton.language.ToString();
                    GameObject tmp = (GameObject) Resources.Load("UI/Game/passive_prop_" + lan);
                    GameObject game = Instantiate(tmp);
                    game.transform.SetParent(item_list);
                    game.transform.localScale = Vector3.one;
                }
            }
            else
            {
                for (int i = 0; i < Math.Abs(delta); i++)
                {
                    // Destroy takes effect after the current frame, so the surplus cells still
                    // count and keep their indices during the fill loop below.
                    Destroy(item_list.GetChild(i + item_list_size).gameObject);
                }
            }
            /* 以上负责面板的数量匹配 */
            /* 以下根据是物品种类是否堆叠，适配相应堆叠数量与生成新堆叠 */
            int i2 = bagSystem.common_stack.Count;
            // Common passives whose category is in common_stack fill cells from 0 through j. Every
            // other item fills cells from common_stack.Count onward through i2, so stacks come
            // first.
            int j = 0;
            // Zero-based last row: 13 items give 3, 12 give 2, and an empty bag gives 0, because
            // integer division truncates -1 / 4 toward zero.
            int totalnum = (item_list_size - 1) / 4;//本次刷新后列表的总行数
            for (int i = 0; i < item_list_size; i++)
            {
                Props item = bagSystem.passive_props[i];
                if (item.passive_type == PASSIVE_TYPE.COMMON_PASSIVE && bagSystem.common_stack.ContainsKey(item.common_category))
                {
                    UIItemUnit uIItemUnit = item_list.GetChild(j++).GetComponent<UIItemUnit>();
                    // broadcast_obj routes a click on the cell back to ItemBeSelected on this
                    // object.
                    uIItemUnit.broadcast_obj = gameObject;
                    uIItemUnit.SetItem(item, (int) bagSystem.common_stack[item.common_category]);
                }
                else
                {
                    UIItemUnit uIItemUnit = item_list.GetChild(i2++).GetComponent<UIItemUnit>();
                    uIItemUnit.broadcast_obj = gameObject;
                    uIItemUnit.SetItem(item, 1);
                }
            }
            /* 以上 */
            index = 0;
            top_row = 1;
            last_row = 3;
            // An empty bag hides the selection sprite, intro and scrollbar, since ShowSelectedItem
            // needs a cell at index 0.
            if (equips_list_len > 0)
            {
                ShowSelectedItem();
            }
            else
            {
                selected_sprite.gameObject.SetActive(false);
                intro_obj.SetActive(false);
                scrollBar.gameObject.SetActive(false);
            }
            //根据列表的总行数，调整列表的大小
            if (totalnum > 2)
            {
                // More than three rows size the grid at 94 per row, e.g. 4 rows give 376;
                // otherwise it stays at 282, three rows of 94.
                item_list.GetComponent<RectTransform>().sizeDelta = new Vector2(369, (totalnum + 1) * item_size);
            }
            else
            {
                item_list.GetComponent<RectTransform>().sizeDelta = new Vector2(369, 282);
            }
        }

        private IEnumerator WaitToShowSelected()
        {
            yield return new WaitForEndOfFrame();
            selected_sprite.transform.position = item_list.GetChild(index).position;
        }

        /**
         * @brief 隐藏当前UI
         */
        public void Hide()
        {
            gameObject.SetActive(false);
            rectTransform.anchoredPosition = far_pos;
        }

        /**
         * @brief UIItem的回调函数（WINDOWS平台上单击后切换），改变当前选择的道具。
         * @param[in] selected_index Item的序列号
         */
        private void ItemBeSelected(int selected_index)
        {
            //改变选择
            index = selected_index;
            //计算出选择道具的实际y值
            Vector3 pos = item_list.GetChild(index).localPosition + item_list.localPosition;
            // The item's y combines the cell's local y with the grid's own offset inside the
            // scroll rect.
            float selected_item_posy = pos.y;
            //计算出列表中每一可见行的范围大小
            float range = (top_y - buttom_y) / row_num;
            //计算出当前选择的道具的行号
            int current_row = index / per_list_num + 1;
            /* 以下部分负责设置top_row值 */
            for (int i = 1; i <= 3; i++)
            {
                // Finds which visible band, counted from the top, holds the item. With 100-unit
                // bands from y 150, a row-5 item at y 60 falls in band 2 (60 > 50), so top_row
                // becomes 4 and last_row 6. If no band matches, the window keeps its rows.
                if (selected_item_posy > top_y - range * i)
                {
                    top_row = current_row - i + 1;
                    //根据top_row确定last_row
                    last_row = current_row + row_num - i;
                    break;
                }
            }
            /* 以上 */
            ShowSelectedItem();
        }

        /*
         * @brief 刷新UI
         */
        void LateUpdate()
        {
            // Snaps the selection sprite onto the selected cell's world position after each
            // Update, so it follows scrolling; skipped for an empty bag, which has no cell to
            // read.
            if( item_list_size > 0 )
                selected_sprite.transform.position = item_list.GetChild(index).position;
        }


        /**
         * @brief APP、WECHAT等平台上的ScrollBar回调函数
         */
        public void OnScrollBarChange()
        {
        }

        /**
         * @brief 以APP、WECHAT等平台上选择道具，更新道具的介绍
         */
        private void ShowSelectedItemWithScrollBar()
        {
            //显示选择道具的信息（使用介绍框）
            Item item = item_list.GetChild(index).GetComponent<UIItemUnit>().GetItem();
            // Only the intro text and its visibility change here; the panel sizes, selection
            // sprite and scroll window stay as they are.
            if (item == null)
            {
                intro_obj.SetActive(false);
            }
            else
            {
                intro_obj.SetActive(true);
                intro_text.text = item.GetIntro(null).Replace("\\n", "\n");
            }
        }
    }
}
