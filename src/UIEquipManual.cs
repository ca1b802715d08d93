/*
 * Lists equipment in a scrolling grid that reuses a fixed set of child units, tracks a selection
 * cursor and shows the chosen entry's details in an intro panel. InitData builds equip_list from
 * the entries that are visible or collected, and builds itemPickup_list from the collected names.
 * Show must follow InitData: the first call fills the units (Init) and later calls refresh their
 * collected state (ReInit). Key input, unit clicks and wheel scrolls move current_index, then
 * ShowSelectedItem or ShowSelectedItemPerPage shift the visible row window, set the scrollbar and
 * step GridAndLoop. LateUpdate keeps the highlight sprite on the selected row each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Solvenex;

namespace Solvenex
{
    public class UIEquipManual : MonoBehaviour
    {
        [System.NonSerialized]
        public List<EquipmentInfo> equip_list = new List<EquipmentInfo>();
        /// <summary>
        /// Names of collected equipment that match some entry of the data list passed to InitData.
        /// Contains checks against it decide whether a unit or the intro shows details or the ???
        /// cover. It is null until InitData has run.
        /// </summary>
        private List<string> itemPickup_list;

        public RectTransform grid;

        private int current_index;

        /// <summary>
        /// One column and seven visible rows; Awake overwrites page_num with row_num, so a page
        /// step moves seven entries.
        /// </summary>
        private int col_num = 1;
        private int row_num = 7;
        private int page_num = 10;

        private int max_item_num;

        private ManualUI manualMenu;
        private UIEquipManualIntro equipIntro;

        private Vector3 far_pos = new Vector3(-10000, -10000, 0);

        private Transform selected_sprite;

        /// <summary>
        /// 1-based rows bounding the visible window, kept row_num - 1 apart (top 1, last 7 at
        /// start).
        /// </summary>
        private int top_row;
        private int last_row;
        private int total_row;
        private Scrollbar scrollBar;

        private bool isInit = false;

        private const float item_size = 110;

        /// <summary>
        /// Bounds checked by ResetScroll: a target y above top_y or below buttom_y triggers
        /// wrapping steps.
        /// </summary>
        private float top_y;
        private float buttom_y = -770;

        TextMeshProUGUI progress_text;

        GridAndLoop gridAndLoop;

        DDSystem ddSystem;

        /// <summary>
        /// Number of reused child units, read in Awake; ItemBeSelected maps an item index to a
        /// child modulo this count.
        /// </summary>
        int total_unit_num;

        private void Awake()
        {
            manualMenu = transform.parent.GetComponent<ManualUI>();
            equipIntro = transform.Find("Intro").GetComponent<UIEquipManualIntro>();
            selected_sprite = transform.Find("Scroll View/selectedImage");
            scrollBar = transform.Find("ScrollBar").GetComponent<Scrollbar>();

            if (ddSystem == null)
            {
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            // Makes a page exactly one visible screen of rows.
            page_num = row_num;

            gridAndLoop = transform.Find("Scroll View/Grid").GetComponent<GridAndLoop>();

            if (progress_text == null)
            {
                progress_text = transform.Find("Canvas/progress_text").GetComponent<TextMeshProUGUI>();
            }

            // GridAndLoop calls UpdateItem with a child and its item index, so a reused unit is
            // refilled with the entry it now stands for.
            gridAndLoop.onInitializeItem = UpdateItem;

            total_unit_num = grid.childCount;
            current_index = 0;
            top_row = 1;
            last_row = row_num;
        }

        public void InitData(List<EquipmentInfo> equip_data_list, HashSet<string> collected_equip_list)
        {
            if (manualMenu == null)
            {
                manualMenu = transform.parent.GetComponent<ManualUI>();
            }
            itemPickup_list = new List<string>();
            equip_list.Clear();
            // Each entry gets its icon from the menu's sprite dictionary by icon_name; a missing
            // icon is only logged, and the entry is still kept if it passes the visibility check.
            foreach (EquipmentInfo equip in equip_data_list)
            {
                EquipmentInfo clone_euqip = EquipmentInfo.Clone(equip);

                if (manualMenu.ManualSpriteData.equipmentSpriteDict.ContainsKey(equip.icon_name))
                {
                    clone_euqip.icon = manualMenu.ManualSpriteData.equipmentSpriteDict[equip.icon_name];
                }
                else
                {
                    Debug.LogError(equip.itemName + " without icon " + equip.icon_name);
                }

                if (clone_euqip.visible || collected_equip_list.Contains(clone_euqip.itemName)) // 1是從inlet進遊戲前就會拿到 2是非visible裝備
                {
                    equip_list.Add(clone_euqip);
                }
                else
                {
                    Debug.LogWarning(clone_euqip.typeIndex + " not include ");
                }
            }
            // Collected names are matched against the full data list, not the filtered equip_list,
            // so a collected entry counts even if it was not visible. Since the set holds no
            // duplicates, each name is added at most once.
            foreach (string collectedEquipName in collected_equip_list)
            {
                var hasFind = false;
                foreach (EquipmentInfo equip in equip_data_list)
                {
                    if (equip.itemName.Equals(collectedEquipName))
                    {
                        hasFind = true;
                        itemPickup_list.Add(collectedEquipName);
                        break;
                    }
                }
                if (!hasFind)
                {
                    Debug.LogWarning("equipPickup_list had special equip " + collectedEquipName);
                }
            }

            max_item_num = equip_list.Count;
            // Ceiling of max_item_num / col_num: 20 items in one column give 19/1+1 = 20 rows.
            // With no items, -1/1+1 gives 0, because integer division truncates toward zero.
            total_row = (max_item_num - 1) / col_num + 1;
        }

        private void Init()
        {
            isInit = true;

            // Tells GridAndLoop how many items it may wrap through.
            gridAndLoop.maxIndex = max_item_num;

            // Child units past the end of equip_list are left unfilled.
            for (int i = 0; i < grid.childCount && i < equip_list.Count; i++)
            {
                UIEquipManualUnit ems = grid.GetChild(i).GetComponent<UIEquipManualUnit>();
                // Units report clicks and scrolls to this object by SendMessage, so they need it
                // set before any input arrives.
                ems.broadcast_obj = gameObject;
                string name = equip_list[i].itemName.Trim();
                // Names are trimmed before the lookup here and in the other Contains checks.
                ems.SetEquip(equip_list[i], i, itemPickup_list.Contains(name));
            }

            // Content height is one item_size per row: 20 rows give 2200.
            grid.sizeDelta = new Vector2(625, total_row * item_size);
        }

        /// <summary>
        /// Called on later Show calls; refills the units from the list InitData made and refreshes
        /// the collected state, which may have changed since the last visit.
        /// </summary>
        private void ReInit()
        {
            // InitData may have listed more entries since the last Show.
            gridAndLoop.maxIndex = max_item_num;
            grid.sizeDelta = new Vector2(625, total_row * item_size);
            gridAndLoop.WrapContent();
            // Units that never received an entry have a null cur_item and are left as they are.
            for (int i = 0; i < grid.childCount; i++)
            {
                UIEquipManualUnit ems = grid.GetChild(i).GetComponent<UIEquipManualUnit>();
                if (ems.cur_item == null)
                    continue;
                var itemName = ems.cur_item.itemName.Trim();
                ems.ResetEquip(itemPickup_list.Contains(itemName));
            }
        }

        private void ShowSelectedItem()
        {
            EquipmentInfo selectEquip = equip_list[current_index];
            string itemName = selectEquip.itemName.Trim();
            equipIntro.SetEquip(selectEquip, itemPickup_list.Contains(itemName));
            selected_sprite.gameObject.SetActive(true);

            // With one column the row is simply index + 1: index 7 is row 8.
            int selected_row = (current_index / col_num) + 1;

            if (total_row > row_num)
            {
                scrollBar.gameObject.SetActive(true);
                // The window moves by one row only, which is enough because Up, Down and Right
                // change the index by one.
                if (selected_row < top_row || selected_row > last_row)
                {
                    if (selected_row < top_row)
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

                // Item's y after the grid offset; ResetScroll compares it against the bounds to
                // decide how many wrap steps to run.
                float new_y = -current_index * item_size + grid.anchoredPosition.y;

                // Maps the window to the scrollbar: with 20 rows and last_row 7 the value is 1 -
                // 0/13 = 1 (top); with last_row 20 it is 1 - 13/13 = 0 (bottom). The division only
                // runs when total_row exceeds row_num, so the divisor is positive.
                scrollBar.value = 1 - (float)(last_row - row_num) / (float)(total_row - row_num);

                ResetScroll(new_y);
            }
            else
            {
                scrollBar.gameObject.SetActive(false);
            }
        }

        private void ShowSelectedItemPerPage()
        {
            EquipmentInfo selectEquip = equip_list[current_index];
            string itemName = selectEquip.itemName.Trim();
            equipIntro.SetEquip(selectEquip, itemPickup_list.Contains(itemName));
            selected_sprite.gameObject.SetActive(true);

            int selected_row = (current_index / col_num) + 1;

            if (total_row > row_num)
            {
                scrollBar.gameObject.SetActive(true);
                // Page jumps move the window by page_num rows: top 1, last 7 with a jump to row 8
                // gives top 8, last 14, and the scrollbar becomes 1 - 7/13 with 20 rows.
                if (selected_row < top_row || selected_row > last_row)
                {
                    if (selected_row < top_row)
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

                float new_y = -current_index * item_size + grid.anchoredPosition.y;

                scrollBar.value = 1 - (float)(last_row - row_num) / (float)(total_row - row_num);

                ResetScroll(new_y);
            }
            else
            {
                scrollBar.gameObject.SetActive(false);
            }
        }

        IEnumerator WaitToShowSelected()
        {
            yield return new WaitForEndOfFrame();
            // Item indexes map onto reused children cyclically: with 10 children, index 23 sits on
            // child 3.
            int real_index = current_index % (grid.childCount);
            selected_sprite.transform.position = grid.GetChild(real_index).position;
        }

        /// <summary>
        /// Converts the distance beyond the bounds into whole item heights and runs that many wrap
        /// steps. For example, cur_y -1000 with buttom_y -770 gives 230 / 110 = 2.09, rounded up to
        /// 3.
        /// </summary>
        private void ResetScroll(float cur_y)
        {
            if (cur_y > top_y)
            {
                int time = Mathf.CeilToInt((cur_y - top_y) / item_size);
                StartCoroutine(WrapContentTimer(time));
            }
            else if (cur_y < buttom_y)
            {
                int time = Mathf.CeilToInt((buttom_y - cur_y) / item_size);
                StartCoroutine(WrapContentTimer(time));
            }
        }

        /// <summary>
        /// Runs one WrapContent per frame, waiting for the end of each frame between calls.
        /// </summary>
        IEnumerator WrapContentTimer(int times)
        {
            for (int i = 0; i < times; i++)
            {
                gridAndLoop.WrapContent();
                yield return new WaitForEndOfFrame();
            }
        }

        public void HandleInput(InputController.KeyType input)
        {
            switch (input)
            {
                case InputController.KeyType.Up:
                    // Stops at the first row without a sound or refresh.
                    if (current_index >= col_num)
                    {
                        current_index -= col_num; // 往上移
                    }
                    else
                    {
                        return;
                    }
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false);
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.Down:
                    // Moves only while another row exists below: with 20 items, index 18 goes to
                    // 19, and at 19 the test 1 > 1 fails.
                    if (max_item_num - current_index > col_num)
                    {
                        current_index += col_num; // 往下移
                    }
                    else
                    {
                        return;
                    }
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false);
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.Left:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false);
                    // With col_num 1, every index % 1 is 0, so Left always plays the click sound
                    // and hands control back to the menu.
                    if (current_index % col_num == 0)
                    {
                        manualMenu.SetControl();
                    }
                    else
                    {
                        current_index--; // 往左移
                        ShowSelectedItem();
                    }
                    break;
                case InputController.KeyType.Right:
                    // At the last entry the index stays put, but the selection is still redrawn.
                    if (current_index != max_item_num - 1)
                    {
                        current_index++; // 往右移
                    }
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.NextItem:
                    // Jumps a page only if a full page remains: with 20 items, index 10 goes to
                    // 17, and at 17 the test 3 > 7 fails.
                    if (max_item_num - current_index > col_num * page_num)
                    {
                        current_index += col_num * page_num; // 往下移
                    }
                    else
                    {
                        return;
                    }
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false);
                    ShowSelectedItemPerPage();
                    break;
                case InputController.KeyType.PreItem:
                    if (current_index >= col_num * page_num)
                    {
                        current_index -= col_num * page_num; // 往上移
                    }
                    else
                    {
                        return;
                    }
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false);
                    ShowSelectedItemPerPage();
                    break;
                // Returns control to the manual menu without moving the cursor.
                case InputController.KeyType.EXIT:
                    ddSystem.audioMgr.playSoundEffect(AudioCategory.click_button.ToString(), false);
                    manualMenu.SetControl();
                    break;
            }
        }

        private void LateUpdate()
        {
            if (isInit)
            {
                // Runs after Update so the highlight follows this frame's grid position; 55 is
                // half of item_size. For example, index 3 with the grid at y 220 gives -330 + 220
                // - 55 = -165.
                float vy = -current_index * item_size + grid.localPosition.y - 55;
                selected_sprite.transform.localPosition = new Vector3(-13, vy, 0);
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            transform.localPosition = Vector3.zero;
            // Init fills units once; later opens only refresh collected state on the existing
            // units.
            if (!isInit)
            {
                Init();
            }
            else
            {
                ReInit();
            }

            if (progress_text == null)
            {
                progress_text = transform.Find("Canvas/progress_text").GetComponent<TextMeshProUGUI>();
            }
            // The count is capped at the list size, so 25 pickups against 20 listed entries
            // display as 20 / 20.
            int CurPickupLen = itemPickup_list.Count;
            // 客戶改需求，新增pickup ver後，Finale壞掉會導致pickup裝備數量大於圖鑑裝備數
            if (CurPickupLen > equip_list.Count)
            {
                CurPickupLen = equip_list.Count;
            }
            progress_text.text = CurPickupLen + " / " + equip_list.Count;
        }

        public void SetControl()
        {
            ShowSelectedItem();
        }

        /// <summary>
        /// Reached by SendMessage from a unit click with the unit's real_index.
        /// </summary>
        void ItemBeSelected(int index)
        {
            current_index = index;

            int real_index = current_index % total_unit_num;

            float item_y = grid.GetChild(real_index).localPosition.y + grid.anchoredPosition.y;
            int selected_row = (current_index / col_num) + 1;

            // Finds which visible slot i the clicked item occupies and rebuilds the window around
            // it: selected row 10 in slot 3 gives top 8, last 14.
            for (int i = 1; i <= row_num; i++)
            {
                if (item_y > top_y - (item_size * i))
                {
                    top_row = (selected_row - i) + 1;
                    last_row = selected_row + row_num - i;
                    break;
                }
            }
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false);
            // Hands control to the other panel after the selection is recorded.
            manualMenu.SetToOtherControl();
        }

        public void Hide()
        {
            // Moves the panel to far_pos before deactivating it; Show puts it back at the origin.
            transform.localPosition = far_pos;
            gameObject.SetActive(false);
        }

        public void ReturnControl()
        {
            if (selected_sprite != null)
            {
                selected_sprite.gameObject.SetActive(false);
            }
        }

        void UpdateItem(GameObject item, int wrapIndex, int realIndex)
        {
            // Calls that arrive before Init are ignored, and indexes past the list leave the child
            // unchanged.
            if (!isInit)
            {
                return;
            }
            if (realIndex < equip_list.Count)
            {
                string itemName = equip_list[realIndex].itemName;
                item.GetComponent<UIEquipManualUnit>().SetEquip(equip_list[realIndex], realIndex, itemPickup_list.Contains(itemName));
            }
        }

        void OnMouseScroll(Vector2 scrollDalta)
        {
            manualMenu.HideSelected();
            // Positive wheel y pages up and negative pages down; each branch returns early without
            // sound when no full page remains in that direction. A y of zero passes both tests and
            // still plays the sound and redraws.
            if (scrollDalta.y > 0)
            {
                if (current_index >= col_num * page_num)
                {
                    current_index -= col_num * page_num; // 往上移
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
                    current_index += col_num * page_num; // 往下移
                }
                else
                {
                    return;
                }
            }
            ddSystem.audioMgr.playSoundEffect(AudioCategory.change_button.ToString(), false);
            ShowSelectedItemPerPage();
        }

        /// <summary>
        /// Hides the menu's own highlight and shows this list's selection sprite.
        /// </summary>
        public void OnScrollBarClick()
        {
            manualMenu.HideSelected();
            selected_sprite.gameObject.SetActive(true);
        }
    }
}
