/*
 * One pooled cell of the item list. SetItem records the item and its list index and shows the type
 * number. It then shows either the name with an icon capped to iconMaxSize or a cover with
 * question marks. Clicks, scroll and drag events are forwarded by method name through SendMessage
 * to broadcast_obj, which UIItemManual sets to itself; DontRequireReceiver keeps a missing handler
 * from raising an error.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace Solvenex
{
    public class UIItemManualUnit : MonoBehaviour, IScrollHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [System.NonSerialized]
        public RectTransform rect_transform;
        TextMeshProUGUI name_text;
        TextMeshProUGUI num_text;
        public Image icon_image;
        public Image cover_image;
        [System.NonSerialized]
        public GameObject broadcast_obj;

        /// <summary>
        /// Start seeds it with the sibling index; SetItem then replaces it with the list index that
        /// MouseClick reports.
        /// </summary>
        int real_index;//子物体真实索引
        
        [System.NonSerialized]
        public ItemInfo cur_item;

        bool isDrag;
        public int iconMaxSize = 60;

        private void Start()
        {
            rect_transform = GetComponent<RectTransform>();
            real_index = transform.GetSiblingIndex();

            name_text = transform.Find("name_text").GetComponent<TextMeshProUGUI>();
            num_text = transform.Find("num_text").GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// Uncollected cells keep the icon hidden but leave num_text as set, so the type number
        /// still shows.
        /// </summary>
        void SetItem(ItemInfo item, bool isHadPickup = false)
        {
            cur_item = item;
            if (!isHadPickup)
            {
                cover_image.enabled = true;
                icon_image.enabled = false;
                name_text.text = "???";
            }
            else
            {
                name_text.text = item.GetItemNameForShow();

                icon_image.enabled = true;
                icon_image.sprite = item.icon;
                if (item.icon == null)
                {
                    Debug.LogError(item.itemName);
                }
                // Scales so the longer side is 60 when a side exceeds it: 120×90 becomes 60×45,
                // 80×40 becomes 60×30, and 40×90 becomes about 26.7×60. A square over the limit
                // takes the height branch, which gives the same 60×60.
                Rect rect = item.icon.rect;
                //计算需要等比缩放的长宽
                if (rect.width > iconMaxSize && rect.height > iconMaxSize)
                {
                    //以长边为基准Resize
                    if (rect.width > rect.height)
                    {
                        icon_image.rectTransform.sizeDelta = new Vector2(iconMaxSize, rect.height * iconMaxSize / rect.width);
                    }
                    else
                    {
                        icon_image.rectTransform.sizeDelta = new Vector2(rect.width * iconMaxSize / rect.height, iconMaxSize);
                    }
                }
                else if (rect.width > iconMaxSize)
                {
                    icon_image.rectTransform.sizeDelta = new Vector2(iconMaxSize, rect.height * iconMaxSize / rect.width);
                }
                else if (rect.height > iconMaxSize)
                {
                    icon_image.rectTransform.sizeDelta = new Vector2(rect.width * iconMaxSize / rect.height, iconMaxSize);
                }
                else
                {
                    icon_image.SetNativeSize();
                }
                cover_image.enabled = false;
            }
        }

        /// <summary>
        /// Finds the text fields itself when Start has not yet done so.
        /// </summary>
        public void SetItem(ItemInfo item, int child_index, bool isHadPickup = false)
        {
            if (name_text == null)
                name_text = transform.Find("name_text").GetComponent<TextMeshProUGUI>();
            if (num_text == null)
                num_text = transform.Find("num_text").GetComponent<TextMeshProUGUI>();

            real_index = child_index;
            num_text.text = item.typeIndex;
            SetItem(item, isHadPickup);
        }

        /// <summary>
        /// Redraws the stored item after its collected state may have changed; ReInit calls it for
        /// each filled cell.
        /// </summary>
        public void ResetItem(bool isHadPickup = false)
        {
            SetItem(cur_item, isHadPickup);
        }

        /// <summary>
        /// Sends the list index to ItemBeSelected on broadcast_obj.
        /// </summary>
        public void MouseClick()
        {
            broadcast_obj.SendMessage("ItemBeSelected", real_index, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// These toggle the icon's GameObject, which is separate from the Image.enabled flag
        /// SetItem uses, so an icon hidden here stays hidden whatever SetItem does.
        /// </summary>
        public bool IsShow()
        {
            return icon_image.gameObject.activeSelf;
        }

        public void Hide()
        {
            icon_image.gameObject.SetActive(false);
        }

        public void Show()
        {
            icon_image.gameObject.SetActive(true);
        }

        public void OnScroll(PointerEventData eventData)
        {
            // Forwards the wheel delta; UIItemManual.OnMouseScroll turns its sign into a page
            // move.
            broadcast_obj.SendMessage("OnMouseScroll", eventData.scrollDelta, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// isDrag is true from the start to the end of a drag; each drag event is forwarded with
        /// its full event data.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            isDrag = true;
            broadcast_obj.SendMessage("OnMouseBeginDrag", eventData, SendMessageOptions.DontRequireReceiver);
        }

        public void OnDrag(PointerEventData eventData)
        {
            broadcast_obj.SendMessage("OnMouseDrag", eventData, SendMessageOptions.DontRequireReceiver);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            broadcast_obj.SendMessage("OnMouseEndDrag", eventData, SendMessageOptions.DontRequireReceiver);
            isDrag = false;
        }
    }
}
