/*
 * One grid cell that shows an item's sprite scaled to fit iconMaxSize, plus a stack number, and
 * keeps the item for GetItem. When clicked, it broadcasts its sibling index to broadcast_obj;
 * TreatureInspectorUI sets broadcast_obj, and its ItemBeSelected takes that index as the grid
 * position.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;
using TMPro;

namespace Solvenex
{
    /**
     * @brief 一个UIItemUnit就是道具包裹及道具拾取界面中的最小框，包括显示的道具和叠加层数，以及用于WINDOWS平台操作的回调函数。
     */
    public class UIItemUnit : MonoBehaviour
    {
        public Image icon_sprite;
        protected TextMeshProUGUI num_text;
        protected Item item;
        public int iconMaxSize = 70;
        /*** 用于WINDOWS平台的单击回调函数 ***/
        [NonSerialized]
        public GameObject broadcast_obj;

        // Use this for initialization
        private void Start()
        {
            if (num_text == null)
            {
                num_text = transform.Find("num").GetComponent<TextMeshProUGUI>();
            }
        }

        /**
         * @brief 外部使用：更新UIItem上的道具
         * @param[in] item 要显示的Item
         * @param[in] num 配合显示的数量
         */
        public virtual void SetItem(Item item, int num)
        {
            // SetItem can run before Start on a freshly instantiated cell, so it finds the number
            // text itself.
            if (num_text == null)
            {
                num_text = transform.Find("num").GetComponent<TextMeshProUGUI>();
            }

            if (item != null)
            {
                this.item = item;
                icon_sprite.enabled = true;
                icon_sprite.sprite = item.icon;
                Rect rect = item.icon.rect;
                // The larger side is capped at iconMaxSize with the aspect kept: 200×100 becomes
                // 70×35 and 100×140 becomes 50×70; an equal square over the limit takes the else
                // branch and becomes 70×70.
                if (rect.width > iconMaxSize && rect.height > iconMaxSize)
                {
                    if (rect.width > rect.height)
                    {
                        icon_sprite.rectTransform.sizeDelta =
                            new Vector2(iconMaxSize, rect.height * iconMaxSize / rect.width);
                    }
                    else
                    {
                        icon_sprite.rectTransform.sizeDelta =
                            new Vector2(rect.width * iconMaxSize / rect.height, iconMaxSize);
                    }
                }
                else if (rect.width > iconMaxSize)
                {
                    icon_sprite.rectTransform.sizeDelta =
                        new Vector2(iconMaxSize, rect.height * iconMaxSize / rect.width);
                }
                else if (rect.height > iconMaxSize)
                {
                    icon_sprite.rectTransform.sizeDelta =
                        new Vector2(rect.width * iconMaxSize / rect.height, iconMaxSize);
                }
                else
                {
                    // Icons within the limit keep their native pixel size.
                    icon_sprite.SetNativeSize();
                }

                if (num > 1)
                {
                    num_text.enabled = true;
                    num_text.text = num.ToString();
                }
                else
                {
                    num_text.enabled = false;
                }
            }
            else
            {
                // Null clears the stored item and hides both icon and count.
                this.item = null;
                num_text.enabled = false;
                icon_sprite.enabled = false;
            }
        }

        /**
         * @brief 外部使用：显示金币数量
         * @param item 金币对应的Item(暂用无意义)
         * @param num 金币数量
         */
        public void SetCoin(Item item, int num)
        {
            SetItem(item, num);
            // Unlike SetItem, the count always shows here, even for 1 or 0.
            num_text.enabled = true;
            num_text.text = num.ToString();
        }

        public Item GetItem()
        {
            return item;
        }

        /**
         * @brief 用于WINDOWS平台的单击回调函数
         */
        public void MouseClick()
        {
            // The sibling index is the same index TreatureInspectorUI passes to GetChild;
            // DontRequireReceiver avoids an error when nothing handles the message.
            broadcast_obj.BroadcastMessage("ItemBeSelected", transform.GetSiblingIndex(), SendMessageOptions.DontRequireReceiver);
        }
    }
}
