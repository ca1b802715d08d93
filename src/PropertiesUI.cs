/*
 * A top-level panel that slides vertically in and out and hosts three inspector pages (properties,
 * items, treasure) chosen by index 0 to 2. Start finds the three pages and calls Init on each.
 * ShowProperties toggles the panel: opening starts a slide toward show_end_pos and shows the page
 * for the current index, and closing slides toward hide_end_pos. While a slide runs, keyboard
 * input is ignored; otherwise NextItem and PreItem switch pages and other keys go to the active
 * page.
 */
using UnityEngine;

namespace Solvenex
{
    public class PropertiesUI : MonoBehaviour
    {
        PropertiesInspectorUI propertiesInspectorUI;
        ItemInspectorUI itemInspectorUI;
        TreatureInspectorUI treatureInspectorUI;
        bool isShow;
        int index;
        RectTransform rectTransform;

        [System.NonSerialized]
        public Hero owner;

        float move_speed;
        /// <summary>
        /// Slide speed in anchored units per second; moving from 830 to 37 covers 793 units in
        /// about 0.79 s.
        /// </summary>
        float speed = 1000.0f;
        float show_end_pos = 37;
        float hide_end_pos = 830;

        bool isShowAnim;

        void Start()
        {
            propertiesInspectorUI = transform.Find("PropertiesInspector").GetComponent<PropertiesInspectorUI>();
            itemInspectorUI = transform.Find("ItemInspector").GetComponent<ItemInspectorUI>();
            treatureInspectorUI = transform.Find("TreatureInspector").GetComponent<TreatureInspectorUI>();
            rectTransform = GetComponent<RectTransform>();

            propertiesInspectorUI.Init();
            itemInspectorUI.Init();
            treatureInspectorUI.Init();
        }

        void Update()
        {
            if (isShowAnim)
            {
                ShowAnim();
            }
        }

        public void HandleInput(InputController.KeyType input)
        {
            // All keys are dropped while the panel is sliding.
            if (isShowAnim)
            {
                return;
            }
            switch (input)
            {
                case InputController.KeyType.NextItem:
                    // Paging clamps at both ends and does not wrap.
                    if (index < 2)
                    {
                        index++;
                        ShowInspector();
                    }
                    break;
                case InputController.KeyType.PreItem:
                    if (index > 0)
                    {
                        index--;
                        ShowInspector();
                    }
                    break;
                default:
                    // Every key other than paging goes to the page shown for the current index.
                    if (index == 0)
                    {
                        propertiesInspectorUI.HandleInput(input);
                    }
                    else if (index == 1)
                    {
                        itemInspectorUI.HandleInput(input);
                    }
                    else
                    {
                        treatureInspectorUI.HandleInput(input);
                    }
                    break;
            }
        }

        void ShowInspector()
        {
            if (index == 0)
            {
                propertiesInspectorUI.Show(owner);
                itemInspectorUI.Hide();
                treatureInspectorUI.Hide();
            }
            else if (index == 1)
            {
                propertiesInspectorUI.Hide();
                itemInspectorUI.Show(owner);
                treatureInspectorUI.Hide();
            }
            else
            {
                propertiesInspectorUI.Hide();
                itemInspectorUI.Hide();
                treatureInspectorUI.Show(owner);
            }
        }

        /// <summary>
        /// Works like NextItem, but clicks are not blocked during a slide.
        /// </summary>
        public void NextInspectorByClick()
        {
            if (index < 2)
            {
                index++;
                ShowInspector();
            }
        }

        public void PreInspectorByClick()
        {
            if (index > 0)
            {
                index--;
                ShowInspector();
            }
        }

        public void ShowProperties()
        {
            if (isShow)
            {
                Hide();
            }
            else
            {
                Show();
                ShowInspector();
            }
            // Mirrors the new open state onto the owner, so owner must be set before the first
            // toggle.
            owner.IsShowProperties = isShow;
        }

        void Show()
        {
            isShow = true;
            isShowAnim = true;
            // A negative speed lowers y toward show_end_pos; Hide uses a positive speed to raise
            // it toward hide_end_pos.
            move_speed = -speed;
        }

        void Hide()
        {
            isShow = false;
            isShowAnim = true;
            move_speed = speed;
        }

        /// <summary>
        /// Makes the properties page the only active one while leaving index unchanged.
        /// </summary>
        void HideAllInspector()
        {
            propertiesInspectorUI.Show(owner);
            itemInspectorUI.Hide();
            treatureInspectorUI.Hide();
        }

        void ShowAnim()
        {
            Vector2 pos = rectTransform.anchoredPosition;
            // The step is scaled by frame time, and the position snaps to the target once it
            // reaches or passes it, which ends the slide.
            pos.y += move_speed * Time.deltaTime;
            if (isShow)//显示
            {
                if (pos.y <= show_end_pos)
                {
                    pos.y = show_end_pos;
                    isShowAnim = false;
                }
            }
            else//隐藏
            {
                if (pos.y >= hide_end_pos)
                {
                    pos.y = hide_end_pos;
                    isShowAnim = false;
                    HideAllInspector();
                }
            }
            rectTransform.anchoredPosition = pos;
        }

        /// <summary>
        /// Lets callers refresh the item page's grid without reaching into it directly.
        /// </summary>
        public void ResetItemInspector()
        {
            itemInspectorUI.ResetItemList();
        }
    }
}
