/*
 * Shows a price label that tracks a world object. While the label is shown, Update projects owner
 * through the main camera to screen space and back out through the UI camera each frame, so owner
 * must be set before Show is called. Hide stops the tracking and parks the label at a far local
 * position. Show looks up the price_text child on first use and caches it.
 */
using TMPro;
using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// 打折卡,折扣提示
    /// </summary>
    public class DiscountCardEffect : MonoBehaviour
    {
        private bool isShow;
        [System.NonSerialized]
        public Transform owner;
        private Vector3 farPos = new Vector3(10000, 10000, 10000);
        private TextMeshProUGUI price_text;

        void Start()
        {

        }

        void Update()
        {
            if (! isShow) {
                return;
            }
            Vector3 screenPos = Camera.main.WorldToScreenPoint(owner.position);
            Vector3 old = UIMgr.Instance.uiCamera.ScreenToWorldPoint(screenPos);
            transform.position = old;
        }


        public void Hide()
        {
            isShow = false;
            transform.localPosition = farPos;
        }
        public void Show(int price)
        {
            isShow = true;
            if (price_text == null) {
                 price_text = transform.Find("price_text").GetComponent<TextMeshProUGUI>();
            }
             price_text.text = "$" + price;
            
        }

    }
}
