/*
 * One reused cell of the equipment grid, filled by UIEquipManual. It shows the entry's number and,
 * once the entry is picked up, its name and icon. Special items are drawn from their prefab; other
 * items use their sprite, resized to fit iconMaxSize. Uncollected entries show ??? and the cover
 * image. Pointer clicks, scrolls and drags are forwarded by SendMessage to broadcast_obj, which
 * Init sets to the list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Solvenex;

namespace Solvenex
{
    public class UIEquipManualUnit : MonoBehaviour, IScrollHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [System.NonSerialized]
        public RectTransform rect_transform;

        public Transform icon_transform;

        TextMeshProUGUI name_text;
        TextMeshProUGUI num_text;

        public Image icon_image;
        public Image cover_image;

        public Material material;

        [System.NonSerialized]
        public GameObject broadcast_obj;
        /// <summary>
        /// Index into the list's equip_list that this cell shows; it starts as the sibling index
        /// and is replaced by each public SetEquip call.
        /// </summary>
        int real_index;
        [System.NonSerialized]
        public EquipmentInfo cur_item;
        bool isDrag = false;

        public int iconMaxSize = 60; // 依設計尺寸決定

        void Start()
        {
            rect_transform = GetComponent<RectTransform>();
            real_index = transform.GetSiblingIndex();

            if (name_text == null)
            {
                name_text = transform.Find("name_text").GetComponent<TextMeshProUGUI>();
            }

            if (num_text == null)
            {
                num_text = transform.Find("num_text").GetComponent<TextMeshProUGUI>();
            }
        }

        /// <summary>
        /// Clears earlier previews under icon_transform and records the entry before drawing.
        /// </summary>
        void SetEquip(EquipmentInfo equip, bool isHadPickup = false)
        {
            for (int i = 0; i < icon_transform.childCount; i++)
            {
                Destroy(icon_transform.GetChild(i).gameObject);
            }
            cur_item = equip;
            if (!isHadPickup)
            {
                icon_image.enabled = false;
                cover_image.enabled = true;
                name_text.text = "???";
            }
            else
            {
                name_text.text = equip.GetItemNameForShow();
                cover_image.enabled = false;
                // Finds a scale that brings the sprite's larger side over iconMaxSize down to
                // iconMaxSize. For example, 120x90 gives 60/120 = 0.5, so the prefab's local scale
                // is 40. Sprites within the limit keep scale 1 (80).
                if (equip.type == Equipment.EquipType.SPECIAL)  // 用SpriteEditor時框及圖並不等比， 因此需要用Prefab的方式顯示manual
                {
                    icon_image.enabled = false;
                    Rect rect = equip.icon.rect;
                    float sizeScale = 1;
                    if (rect.width > iconMaxSize && rect.height > iconMaxSize)
                    {
                        if (rect.width > rect.height)
                        {
                            sizeScale = iconMaxSize / rect.width;
                        }
                        else
                        {
                            sizeScale = iconMaxSize / rect.height;
                        }
                    }
                    else if (rect.width > iconMaxSize)
                    {
                        sizeScale = iconMaxSize / rect.width;
                    }
                    else if (rect.height > iconMaxSize)
                    {
                        sizeScale = iconMaxSize / rect.height;
                    }
                    Object obj = Resources.Load(equip.itemName);
                    GameObject equip_unit = (GameObject)Instantiate(obj);
                    GameObjectProcessor.ChangeObjectLayer(equip_unit, "UI", "UI", material, 9);

                    equip_unit.transform.parent = icon_transform;
                    equip_unit.transform.localPosition = new Vector3(0, 0, -1);
                    equip_unit.transform.localScale = new Vector3(sizeScale * 80, sizeScale * 80, 1);

                    // Strips Photon behaviours, then all MonoBehaviours, so the preview only
                    // displays.
                    Photon.MonoBehaviour[] disableComponent = equip_unit.GetComponents<Photon.MonoBehaviour>();

                    foreach (Photon.MonoBehaviour componnet in disableComponent)
                    {
                        Destroy(componnet);
                    }

                    MonoBehaviour[] otherComponnenr = equip_unit.GetComponentsInChildren<MonoBehaviour>();
                    foreach (MonoBehaviour componnet in otherComponnenr)
                    {
                        Destroy(componnet);
                    }
                }
                else
                {
                    icon_image.enabled = true;
                    Rect rect = equip.icon.rect;
                    // Shrinks to iconMaxSize while keeping the aspect ratio: 120x90 becomes 60x45
                    // and 40x90 becomes about 27x60. Smaller sprites take their native size
                    // instead.
                    if (rect.width > iconMaxSize && rect.height > iconMaxSize)
                    {
                        if (rect.width > rect.height)
                        {
                            icon_image.rectTransform.sizeDelta = new Vector2(iconMaxSize, (rect.height * iconMaxSize) / rect.width);
                        }
                        else
                        {
                            icon_image.rectTransform.sizeDelta = new Vector2((rect.width * iconMaxSize) / rect.height, iconMaxSize);
                        }
                    }
                    else if (rect.width > iconMaxSize)
                    {
                        icon_image.rectTransform.sizeDelta = new Vector2(iconMaxSize, (rect.height * iconMaxSize) / rect.width);
                    }
                    else if (rect.height > iconMaxSize)
                    {
                        icon_image.rectTransform.sizeDelta = new Vector2((rect.width * iconMaxSize) / rect.height, iconMaxSize);
                    }
                    else
                    {
                        icon_image.sprite = equip.icon;
                        icon_image.SetNativeSize();
                    }
                    // Assigns the sprite in every size branch.
                    icon_image.sprite = equip.icon;
                }
            }
        }

        /// <summary>
        /// Finds the texts here too, since Init can call this before the cell's Start has run.
        /// </summary>
        public void SetEquip(EquipmentInfo equip, int child_index, bool isHadPickup = false)
        {
            if (name_text == null)
            {
                name_text = transform.Find("name_text").GetComponent<TextMeshProUGUI>();
            }

            if (num_text == null)
            {
                num_text = transform.Find("num_text").GetComponent<TextMeshProUGUI>();
            }
            real_index = child_index;
            num_text.text = equip.typeIndex;
            SetEquip(equip, isHadPickup);
        }

        /// <summary>
        /// Redraws the stored entry with a new pickup state, so cur_item must already be set.
        /// </summary>
        public void ResetEquip(bool isHadPickup = false)
        {
            SetEquip(cur_item, isHadPickup);
        }

        public bool IsShow()
        {
            return icon_transform.gameObject.activeSelf;
        }

        public void Hide()
        {
            icon_transform.gameObject.SetActive(false);
        }

        public void Show()
        {
            icon_transform.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sends the cell's item index to ItemBeSelected; DontRequireReceiver keeps a target
        /// without that method from raising an error.
        /// </summary>
        public void MouseClick()
        {
            broadcast_obj.SendMessage("ItemBeSelected", real_index, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Passes the wheel delta on, so scrolling over a cell pages the list.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {
            broadcast_obj.SendMessage("OnMouseScroll", eventData.scrollDelta, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// isDrag stays true between begin and end, and each drag stage is forwarded under its own
        /// message name.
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
