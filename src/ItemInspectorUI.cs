/*
 * Shows a hero's bag as a grid of slots, where slot 0 holds the coin count and slots 1 to bag_size
 * hold bag items, with a highlight sprite and an intro panel for the selected slot. Init caches
 * the child objects, and it must run before Show or HandleInput. Show rebuilds the grid through
 * ResetItemList and takes the selected slot from the bag system's CurrentIndexAndShowUI plus one.
 * HandleInput moves the selection four slots per row with wrap-around, or asks the owner to
 * discard or use an item and then rebuilds the grid. ShowSelectedItem writes any non-coin
 * selection back to the bag system.
 */
using UnityEngine;
using TMPro;

namespace Solvenex
{
    public class ItemInspectorUI : MonoBehaviour
    {
        DDSystem ddSystem;
        Transform item_list;
        int index;
        Transform selected_sprite;
        /// <summary>
        /// Show puts the panel at tar_pos, and Hide moves it to far_pos as well as deactivating it.
        /// </summary>
        Vector2 tar_pos = new Vector2(0, -215); 
        Vector2 far_pos = new Vector2(0, 20000); 
        /// <summary>
        /// Slots per row, used both for laying out grid columns and for the step size of Up and
        /// Down.
        /// </summary>
        const int per_list_num = 4;
        GameObject intro_obj;
        /// <summary>
        /// Spacing in local units between slot centres, so slot 5 sits at (94, -94).
        /// </summary>
        const float item_size = 94;

        TextMeshProUGUI intro_text;
        /// <summary>
        /// Bag capacity plus one for the coin slot, set in ResetItemList; all wrap-around
        /// arithmetic in HandleInput is done against this value.
        /// </summary>
        int item_list_size;
        /// <summary>
        /// Number of filled bag items, so slots 1 to bag_item_count hold items and any later slots
        /// are empty.
        /// </summary>
        int bag_item_count;

        [System.NonSerialized]
        public Hero owner;

        TextMeshProUGUI press_text;
        TextMeshProUGUI action_1_text;
        TextMeshProUGUI action_2_text;
        public DictionaryOfGameLanguageAndString press_string;
        public DictionaryOfGameLanguageAndString action_1_string;
        public DictionaryOfGameLanguageAndString action_2_string;

        Transform key1_obj;
        Transform key2_obj;

        RectTransform rectTransform;

        void Awake()
        {
        }

        /// <summary>
        /// Resolves children by fixed names under this object, so renaming them in the prefab
        /// breaks this lookup; PropertiesUI calls this from its Start.
        /// </summary>
        public void Init()
        {
            ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            item_list = transform.Find("item_list");
            selected_sprite = transform.Find("selected_sprite");
            intro_obj = transform.Find("intro_obj").gameObject;
            intro_text = intro_obj.transform.Find("intro").GetComponent<TextMeshProUGUI>();
            press_text = intro_obj.transform.Find("press_text").GetComponent<TextMeshProUGUI>();
            action_1_text = intro_obj.transform.Find("action_1").GetComponent<TextMeshProUGUI>();
            action_2_text = intro_obj.transform.Find("action_2").GetComponent<TextMeshProUGUI>();
            key1_obj = intro_obj.transform.Find("key_image_1");
            key2_obj = intro_obj.transform.Find("key_image_2");

            rectTransform = GetComponent<RectTransform>();
        }
        public void HandleInput(InputController.KeyType input)
        {
            switch (input)
            {
                case InputController.KeyType.Up:
                    // From the top row, Up jumps to the lowest slot in the same column. With 10
                    // slots there are 2 full rows and 2 remaining slots: index 1 is less than 2,
                    // so it goes to 2*4+1 = 9, while index 3 drops a row and goes to 1*4+3 = 7.
                    if (index < per_list_num)
                    {
                        int col = item_list_size / per_list_num;
                        int reminder = item_list_size % per_list_num;
                        if (index >= reminder)
                        {
                            col--;
                        }
                        index = col * per_list_num + index;
                    }
                    else
                    {
                        index = index - per_list_num;
                    }
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.Down:
                    // When no slot lies a full row below, Down wraps to the same column in the top
                    // row. With 10 slots, index 7 has 3 slots left and goes to 3, while index 5
                    // has 5 left and goes to 9.
                    if (item_list_size - index <= per_list_num)
                    {
                        index = index % per_list_num;
                    }
                    else
                    {
                        index = index + per_list_num;
                    }
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.Left:
                    // Left wraps from the coin slot to the last slot.
                    if (index == 0)
                    {
                        index = item_list_size - 1;
                    }
                    else
                    {
                        index--;
                    }
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.Right:
                    // Right wraps from the last slot back to the coin slot.
                    index = (index + 1) % item_list_size;
                    ShowSelectedItem();
                    break;
                case InputController.KeyType.DiscardItem://捨棄道具
                    // Discard is accepted on the coin slot and on filled item slots; the flag
                    // tells the owner whether money rather than an item is being discarded.
                    if (index <= bag_item_count)
                    {
                        owner.DiscardItem(index == 0);
                        ResetItemList();
                    }
                    break;
                case InputController.KeyType.UseItem://使用道具
                    // Use is refused on the coin slot and on empty slots, and the grid is rebuilt
                    // afterwards to show the changed bag.
                    if (index <= bag_item_count && index != 0)
                    {
                        owner.UseItemAnim();
                        ResetItemList();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the selected slot's item, fills or hides the intro panel, moves the highlight, and
        /// syncs the bag system's current index.
        /// </summary>
        void ShowSelectedItem()
        {
            Item item = item_list.GetChild(index).GetComponent<UIItemUnit>().GetItem();
            if (item == null)
            {
                intro_obj.SetActive(false);
            }
            else
            {
                intro_obj.SetActive(true);
                // Literal backslash-n sequences in the intro become real line breaks.
                intro_text.text = item.GetIntro().Replace("\\n", "\n");
                press_text.text = press_string[GameSettingMgr.singleton.language];
                action_1_text.text = action_1_string[GameSettingMgr.singleton.language];
                action_2_text.text = action_2_string[GameSettingMgr.singleton.language];
                // The two key images show the UseItem and DiscardItem bindings, taken from the
                // joystick or the keyboard mapping to match what the owner is using.
                if (owner.isUseJoystick)
                {
                    key1_obj.GetComponent<KeySpriteUI>().SetInfo(ddSystem.inputMapping.GetJoystickInfo(InputController.KeyType.UseItem));
                    key2_obj.GetComponent<KeySpriteUI>().SetInfo(ddSystem.inputMapping.GetJoystickInfo(InputController.KeyType.DiscardItem));
                }
                else
                {
                    key1_obj.GetComponent<KeySpriteUI>().SetInfo(ddSystem.inputMapping.GetKeyInfo(InputController.KeyType.UseItem));
                    key2_obj.GetComponent<KeySpriteUI>().SetInfo(ddSystem.inputMapping.GetKeyInfo(InputController.KeyType.DiscardItem));
                }
            }

            selected_sprite.transform.position = item_list.GetChild(index).position;

            //如果index不是0，即显示的不是钱的图
            if (index != 0)
            {
                //修改index
                BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(owner.NetId);
                if(index == 0)
                {
                    bagSystem.CurrentIndexAndShowUI = index;
                }
                else
                {
                    // The bag system's index excludes the coin slot, so UI slot 3 is bag index 2.
                    bagSystem.CurrentIndexAndShowUI = index - 1;
                }
            }
        }
        /// <summary>
        /// The owner is set only on the first call, so later calls with a different hero keep the
        /// first one.
        /// </summary>
        public void Show(Hero h)
        {
            if (owner == null)
            {
                owner = h;
            }
            ResetItemList();
            BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(owner.NetId);
            // Adds one to turn the bag index into a UI slot past the coin slot.
            index = bagSystem.CurrentIndexAndShowUI + 1;
            ShowSelectedItem();
            gameObject.SetActive(true);
            rectTransform.anchoredPosition = tar_pos;
        }
        /// <summary>
        /// Rebuilds the slot contents from the owner's bag; it does nothing until an owner is set.
        /// </summary>
        public void ResetItemList()
        {
            if (owner == null)
            {
                return;
            }
            if (null == ddSystem)
            {
                // Looks up the system lazily, since this can be reached through PropertiesUI
                // before Init has run.
                ddSystem = GameObject.Find("system").GetComponent<DDSystem>();
            }
            BagSystem bagSystem = ddSystem.bagMgr.GetBagSystem(owner.NetId);
            item_list_size = bagSystem.bag_size + 1;
            // Slots are only ever added, never removed; each new one is instantiated from a
            // language-specific prefab. For example, i = 6 gives row 1, column 2, so the slot goes
            // at (188, -94).
            if (item_list_size > item_list.childCount)
            {
                for (int i = item_list.childCount; i < item_list_size; i++)
                {
                    int row = i / per_list_num;
                    int col = i % per_list_num;
                    string langString = GameSettingMgr.singleton.language.ToString();
                    GameObject g = (GameObject)Resources.Load("UI/Game/passive_prop_" + langString);
                    GameObject bag_item = GameObject.Instantiate(g);
                    bag_item.transform.SetParent(item_list);
                    bag_item.transform.localScale = Vector3.one;
                    bag_item.transform.localPosition = new Vector3(col * item_size, -row * item_size, 0);
                }
            }
            Item item;
            // Starts at 1 because child 0 is reserved for the coin slot.
            int temp_index = 1;
            bag_item_count = bagSystem.item_list.Count;
            UIItemUnit item_unit = item_list.GetChild(0).GetComponent<UIItemUnit>();
            item_unit.broadcast_obj = gameObject;
            item_unit.SetCoin(ddSystem.coinMgr.getCoinCloneByType(Coin.CoinType.COIN), bagSystem.GetMoney());
            for (; temp_index <= bag_item_count; temp_index++)
            {
                item = bagSystem.item_list[temp_index - 1];
                // Items with no entry in item_stack show a stack of 1.
                int stack = bagSystem.item_stack.ContainsKey(item.itemName) ? (int)bagSystem.item_stack[item.itemName] : 1;
                UIItemUnit unit = item_list.GetChild(temp_index).GetComponent<UIItemUnit>();
                unit.broadcast_obj = gameObject;
                unit.SetItem(item, stack);
            }
            // Clears every slot past the filled items up to capacity.
            for (; temp_index < item_list_size; temp_index++)
            {
                UIItemUnit unit = item_list.GetChild(temp_index).GetComponent<UIItemUnit>();
                unit.broadcast_obj = gameObject;
                unit.SetItem(null, 0);
            }
        }
        public void Hide()
        {
            gameObject.SetActive(false);
            rectTransform.anchoredPosition = far_pos;
        }

        /// <summary>
        /// Sets the selection to a given slot and refreshes the panel, the same path that keyboard
        /// moves take.
        /// </summary>
        void ItemBeSelected(int selected_index)
        {
            index = selected_index;
            ShowSelectedItem();
        }
    }
}
