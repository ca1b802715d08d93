/*
 * Drives a one-column, scrollable item list for the manual screen, where a fixed pool of grid
 * children is recycled by GridAndLoop to show any number of entries. InitData must run before
 * Show: it builds item_list from cloned items with icons from three sprite dictionaries, keeping
 * only visible or collected ones, and counts the rows. Show fills the pool on first use through
 * Init and refreshes it later through ReInit, then writes the collected count. Keys, mouse scroll
 * and unit clicks move current_index. The show-selected methods then update the intro panel, slide
 * the visible row window, set the scrollbar and request wraps, while LateUpdate keeps the
 * highlight on the selected row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using System.Collections.Generic;

namespace Solvenex
{
    public class UIItemManual : MonoBehaviour
    {
        /// <summary>
        /// Names of collected items; each is compared against a trimmed itemName to decide whether
        /// a unit and the intro show real content or placeholders.
        /// </summary>
        private List<string> itemPickup_list;
        public RectTransform grid;
        /// <summary>
        /// With one column an item's index equals its zero-based row. row_num is the number of rows
        /// visible at once; Awake copies it into page_num, so page moves step seven items, not ten.
        /// </summary>
        private int col_num = 1;
        private int row_num = 7;
        private int page_num = 10;
        private int current_index;
        private int max_item_num;

        private ManualUI manualMenu;

        private UIItemManualIntro itemIntro;
        private Transform selected_sprite;
        /// <summary>
        /// One-based first and last visible rows; every shift and every reassignment keeps last_row
        /// - top_row equal to row_num - 1.
        /// </summary>
        private int top_row;
        private int last_row;
        private int total_row;
        private Scrollbar scrollBar;
        private bool isInit;
        /// <summary>
        /// Offscreen position used by Hide; Show moves the panel back to the origin.
        /// </summary>
        private Vector3 far_pos = new Vector3(-10000, -10000, 0);
        [System.NonSerialized]
        public List<ItemInfo> item_list = new List<ItemInfo>();

        /// <summary>
        /// Height of one row in pixels. top_y is never assigned and stays 0; ResetScroll treats a
        /// row y between buttom_y and top_y as on screen.
        /// </summary>
        private const float item_size = 110;
        private float top_y;
        private float buttom_y = -770;

        TextMeshProUGUI progress_text;
        private DDSystem ddSystem;

        private GridAndLoop gridAndLoop;
        /// <summary>
        /// Size of the child pool, read from grid in Awake; ItemBeSelected maps an item index to a
        /// child with index modulo this count.
        /// </summary>
        int total_unit_num;

        /// <summary>
        /// Caches scene references and wires UpdateItem as the pool's refill callback. maxIndex
        /// gets whatever max_item_num holds at this point, and Init assigns it again. The visible
        /// window starts at rows 1 through row_num.
        /// </summary>
        private void Awake()
        {
            manualMenu = transform.parent.GetComponent<ManualUI>();
            itemIntro = transform.Find("Intro").GetComponent<UIItemManualIntro>();
            selected_sprite = transform.Find("Scroll View/selectedImage");
            scrollBar = transform.Find("ScrollBar").GetComponent<Scrollbar>();
            page_num = row_num;

            gridAndLoop = transform.Find("Scroll View/Grid").GetComponent<GridAndLoop>();
            progress_text = transform.Find("progress_text").GetComponent<TextMeshProUGUI>();
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();

            gridAndLoop.onInitializeItem = UpdateItem;

            gridAndLoop.maxIndex = max_item_num;

            total_unit_num = grid.childCount;
            current_index = 0;
            top_row = 1;
            last_row = row_num;
        }

        /// <summary>
        /// Rebuilds item_list from the given items. Each is cloned so the icon assignment lands on
        /// the copy; its icon_name is looked up in the supply, potion and props dictionaries in
        /// that order, the first hit wins, and with no hit the clone keeps its own icon.
        /// </summary>
        public void InitData(List<ItemInfo> item_list, HashSet<string> collected_item_list)
        {
            if (manualMenu == null)
            {
                manualMenu = transform.parent.GetComponent<ManualUI>();
            }
            if (item_list != null)
            {
                itemPickup_list = new List<string>(collected_item_list);
            }
            else
            {
                itemPickup_list = new List<string>();
            }

            this.item_list.Clear();
            foreach (ItemInfo i in item_list)
            {
                ItemInfo item = i.Clone();
                if (manualMenu.ManualSpriteData.supplySpriteDict.ContainsKey(i.icon_name))
                {
                    item.icon = manualMenu.ManualSpriteData.supplySpriteDict[i.icon_name];
                }
                else if (manualMenu.ManualSpriteData.potionSpriteDict.ContainsKey(i.icon_name))
                {
                    item.icon = manualMenu.ManualSpriteData.potionSpriteDict[i.icon_name];
                }
                else if (manualMenu.ManualSpriteData.propsSpriteDict.ContainsKey(i.icon_name))
                {
                    item.icon = manualMenu.ManualSpriteData.propsSpriteDict[i.icon_name];
                }

                // Hidden items are kept only if already collected; the rest are logged and
                // dropped.
                if (item.visible || collected_item_list.Contains(item.itemName))
                {
                    this.item_list.Add(item);
                }
                else
                {
                    Debug.LogWarning(item.itemName + " not include ");
                }
            }
            
            max_item_num = this.item_list.Count;
            // Ceiling of count over columns: 15 items give (14 / 1) + 1 = 15 rows, and 0 items
            // give (-1 / 1) + 1 = 0 because integer division truncates toward zero.
            total_row = (max_item_num - 1) / col_num + 1;
        }

        /// <summary>
        /// Runs only on the first Show. It fills pooled child i with item i; children past the end
        /// of item_list are left unfilled.
        /// </summary>
        void Init()
        {
            // UpdateItem and LateUpdate do nothing until this flag is set.
            isInit = true;

            gridAndLoop.maxIndex = max_item_num;

            for (int i = 0; i < grid.childCount && i < item_list.Count; i++)
            {
                var item = grid.GetChild(i).GetComponent<UIItemManualUnit>();
                item.broadcast_obj = gameObject;
                string name = item_list[i].itemName.Trim();
                item.SetItem(item_list[i], i, itemPickup_list.Contains(name));
            }

            // Content height covers every row, e.g. 20 rows × 110 = 2200, so the scroll view can
            // reach the last item; width is fixed at 625.
            grid.sizeDelta = new Vector2(625, total_row * item_size);
        }

        //对于重复进入的刷新也只需要检查数据，然后刷新
        void ReInit()
        {
            // InitData may have listed more items since the last Show.
            gridAndLoop.maxIndex = max_item_num;
            grid.sizeDelta = new Vector2(625, total_row * item_size);
            // Re-lays the pool against the new maxIndex before the children are refreshed.
            gridAndLoop.WrapContent();
            for (int i = 0; i < grid.childCount; i++)
            {
                var item = grid.GetChild(i).GetComponent<UIItemManualUnit>();
                // Children never filled by Init or UpdateItem have no item yet.
                if (item.cur_item == null)
                    continue;
                string name = item.cur_item.itemName.Trim();
                // Keeps each child's current item and only updates whether it shows as collected.
                item.ResetItem(itemPickup_list.Contains(name));
            }
        }

        /// <summary>
        /// Refreshes the intro and highlight for current_index. When rows exceed the visible count,
        /// it slides the window by one row if the selection left it, which fits single-row moves.
        /// The scrollbar runs from 1 at the top to 0 at the bottom: with 20 rows and last_row 10, 1
        /// - (10 - 7) / (20 - 7) ≈ 0.77.
        /// </summary>
        void ShowSelectedItem()
        {
            ItemInfo selected_item = item_list[current_index];
            string item_name = selected_item.itemName.Trim();
            itemIntro.SetItem(selected_item, itemPickup_list.Contains(item_name));
            selected_sprite.gameObject.SetActive(true);

            int cur_row = current_index / col_num + 1;

            if (total_row > row_num)
            {
                scrollBar.gameObject.SetActive(true);
                if (cur_row < top_row || cur_row > last_row)
                {
                    if (cur_row < top_row)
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

                // The selected row's y inside the viewport is its offset in the content plus the
                // content's scroll; ResetScroll wraps until it is back in view.
                float cur_y = -current_index * item_size;
                cur_y += grid.anchoredPosition.y;
                scrollBar.value = 1 - (float)(last_row - row_num) / (total_row - row_num);

                ResetScroll(cur_y);
            }
            else
            {
                scrollBar.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same as ShowSelectedItem but moves the window by page_num rows: going from index 0 to 7
        /// puts row 8 past last_row 7, so the window becomes rows 8 to 14.
        /// </summary>
        void ShowSelectedItemPerPage()
        {
            ItemInfo selected_item = item_list[current_index];
            string item_name = selected_item.itemName.Trim();
            itemIntro.SetItem(selected_item, itemPickup_list.Contains(item_name));
            selected_sprite.gameObject.SetActive(true);

            int cur_row = current_index / col_num + 1;

            if (total_row > row_num)
            {
                scrollBar.gameObject.SetActive(true);
                if (cur_row < top_row || cur_row > last_row)
                {
                    if (cur_row < top_row)
                    {
                        top_row -= page_num;
                        last_row -= page_num;
                    }
                    else
                    {
                        top_row += page_num;
                        last_row += page_num;
                    }
                }

                float cur_y = -current_index * item_size;
                cur_y += grid.anchoredPosition.y;
                scrollBar.value = 1 - (float)(last_row - row_num) / (total_row - row_num);

                ResetScroll(cur_y);
            }
            else
            {
                scrollBar.gameObject.SetActive(false);
            }
        }

        IEnumerator WaitToShowSelected()
        {
            // Waits for this frame's layout before reading the child's position.
            yield return new WaitForEndOfFrame();
            selected_sprite.transform.position = grid.GetChild(current_index).position;
        }

        /// <summary>
        /// Requests one wrap per row the target lies outside the band, rounding up: cur_y 250 with
        /// top_y 0 gives ceil(250 / 110) = 3, and cur_y -900 gives ceil(130 / 110) = 2. Inside the
        /// band nothing happens.
        /// </summary>
        void ResetScroll(float cur_y)
        {
            if (cur_y > top_y)
            {
                int times = Mathf.CeilToInt((cur_y - top_y) / item_size);
                StartCoroutine(WrapContentTimer(times));
            }
            else if (cur_y < buttom_y)
            {
                int times = Mathf.CeilToInt((buttom_y - cur_y) / item_size);
                StartCoroutine(WrapContentTimer(times));
            }
        }

        /// <summary>
        /// Spreads the wraps over frames, one WrapContent per end of frame.
        /// </summary>
        IEnumerator WrapContentTimer(int times)
        {
            for (int i = 0; i < times; i++)
            {
                gridAndLoop.WrapContent();
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Each branch checks bounds before moving current_index; Up, Down and the page keys play a
        /// sound only when a move happens.
        /// </summary>
        public void HandleInput(InputController.KeyType input)
        {
            switch (input)
            {
                case InputController.KeyType.Up:
                    if (current_index >= col_num)
                    {
                        current_index -= col_num;
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                        ShowSelectedItem();
                    }
                    break;
                case InputController.KeyType.Down:
                    // Moves only when more than col_num items lie at or after current_index: with
                    // 10 items, index 8 gives 2 > 1 and moves to 9, while index 9 gives 1, which
                    // is not > 1.
                    if (max_item_num - current_index > col_num)
                    {
                        current_index += col_num;
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                        ShowSelectedItem();
                    }
                    break;
                case InputController.KeyType.Left:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    // With col_num 1 every index is in column 0, so Left hands control back to the
                    // manual menu.
                    if (current_index % col_num == 0)
                    {
                        manualMenu.SetControl();
                    }
                    else
                    {
                        current_index -= 1;
                        ShowSelectedItem();
                    }
                    break;
                case InputController.KeyType.Right:
                    // At the last item the index stays put, but the selection is still redrawn.
                    if (current_index != max_item_num - 1)
                    {
                        current_index += 1;
                    }
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.NextItem:
                    // Jumps a page only if more than col_num × page_num items remain: with 20
                    // items, index 12 moves to 19 (8 > 7) while index 13 stays (7 > 7 fails).
                    if (max_item_num - current_index > col_num * page_num)
                    {
                        current_index += col_num * (page_num);
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                        ShowSelectedItemPerPage();
                    }
                    break;
                case InputController.KeyType.PreItem:
                    if (current_index >= col_num * (page_num))
                    {
                        current_index -= col_num * (page_num);
                        ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
                        ShowSelectedItemPerPage();
                    }
                    break;
                case InputController.KeyType.EXIT:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false, false, true);
                    manualMenu.SetControl();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Puts the highlight on the selected row every frame after Init, centred by half a row:
        /// index 2 with the grid at y 0 gives -220 - 55 = -275.
        /// </summary>
        void LateUpdate()
        {
            if (isInit)
            {
                float cur_y = -current_index * item_size;
                cur_y += grid.localPosition.y - item_size / 2;
                selected_sprite.transform.localPosition = new Vector3(-13, cur_y, 0);
            }
        }

        /// <summary>
        /// Fills the pool on the first call and refreshes it on later calls.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            transform.localPosition = Vector3.zero;

            if (!isInit)
            {
                Init();
            }
            else
            {
                ReInit();
            }

            if(progress_text == null)
                progress_text = transform.Find("progress_text").GetComponent<TextMeshProUGUI>();


            // Collected names can outnumber listed items, so the shown count is capped: 12
            // collected against 10 listed reads 10 / 10.
            int c = itemPickup_list.Count;
            if (c > item_list.Count)
            {
                c = item_list.Count;
            }
            progress_text.text = c + " / " + item_list.Count;
        }

        public void SetControl()
        {
            ShowSelectedItem();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            transform.localPosition = far_pos;
        }

        /// <summary>
        /// Called by a unit through SendMessage with its list index. It finds the first on-screen
        /// slot i whose bound top_y - 110 × i lies below the clicked child's y, and sets the window
        /// so that row sits in slot i. Row 10 at y -150 fails i = 1 (-110) and matches i = 2
        /// (-220), giving rows 9 to 15. If no slot matches, the window is left as it was.
        /// </summary>
        private void ItemBeSelected(int index)
        {
            current_index = index;

            int child_index = current_index % total_unit_num;
            float cur_y = grid.GetChild(child_index).localPosition.y + grid.anchoredPosition.y;
            int cur_row = current_index / col_num + 1;
            for (int i = 1; i <= row_num; i++)
            {
                if (cur_y > top_y - item_size * i)
                {
                    top_row = cur_row - i + 1;
                    last_row = cur_row + row_num - i;
                    break;
                }
            }
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
            manualMenu.SetToOtherControl();
        }

        /// <summary>
        /// Hides the highlight when the list gives up control.
        /// </summary>
        public void ReturnControl()
        {
            if (selected_sprite != null)
                selected_sprite.gameObject.SetActive(false);
        }

        private void UpdateItem(GameObject item, int wrapIndex, int realIndex)
        {
            if (!isInit)
                return;
            //item为对象池里的对象
            //wrapIndex为该对象移动wrapContent能循环的次数
            //realIndex为通过AddOnInitializeItem事件传出的真实位置list的索引

            if (realIndex < item_list.Count)
            {

                // Indexes past the list end leave the pooled child showing what it held before.
                string name = item_list[realIndex].itemName.Trim();
                item.GetComponent<UIItemManualUnit>().SetItem(item_list[realIndex], realIndex, itemPickup_list.Contains(name));

            }


        }

        /// <summary>
        /// Receives wheel input from units via SendMessage. Scrolling up (positive y) moves back a
        /// page and down moves forward, under the same bounds as PreItem and NextItem; at a bound
        /// it returns before the sound. A zero y moves nothing but still plays the sound and
        /// redraws.
        /// </summary>
        private void OnMouseScroll(Vector2 scrollDalta)
        {
            manualMenu.HideSelected();
            if (scrollDalta.y > 0)
            {
                if (current_index >= col_num * (page_num))
                {
                    current_index -= col_num * (page_num);
                }
                else
                {
                    return;
                }
            }
            else if (scrollDalta.y < 0)
            {
                if (max_item_num - current_index > col_num * page_num)
                {
                    current_index += col_num * (page_num);
                }
                else
                {
                    return;
                }
            }
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false, false, true);
            ShowSelectedItemPerPage();
        }

        /// <summary>
        /// Clears the menu's own selection and shows this list's highlight.
        /// </summary>
        public void OnScrollBarClick()
        {
            manualMenu.HideSelected();
            selected_sprite.gameObject.SetActive(true);
        }
    }
}
