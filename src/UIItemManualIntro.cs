/*
 * Fills the item detail panel: the name, intro and a size-capped icon for collected items, or
 * question-mark placeholders under a cover image for the rest.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Solvenex
{
    public class UIItemManualIntro : MonoBehaviour
    {
        TextMeshProUGUI name_text;
        TextMeshProUGUI intro_text;
        public Image icon_image;
        public Image cover_image;

        private int iconMaxSize = 150;

        /// <summary>
        /// Shows placeholders until SetItem is first called.
        /// </summary>
        private void Start()
        {
            name_text = transform.Find("Name").GetComponent<TextMeshProUGUI>();
            intro_text = transform.Find("Intro").GetComponent<TextMeshProUGUI>();

            
            name_text.text = "???";
            name_text.alignment = TextAlignmentOptions.Center;
            intro_text.text = "???";
        }

        /// <summary>
        /// Uncollected items hide the icon and show the cover, so nothing about them is revealed;
        /// collected ones show the item's display name and intro.
        /// </summary>
        public void SetItem(ItemInfo item, bool isHadPick = false)
        {
            if (!isHadPick)
            {
                cover_image.enabled = true;
                icon_image.enabled = false;

                name_text.text = "???";
                intro_text.text = "????";
            }
            else
            {
                cover_image.enabled = false;

                name_text.text = item.GetItemNameForShow();
                // Literal backslash-n pairs in the stored intro become real line breaks.
                intro_text.text = item.GetIntro().Replace("\\n", "\n");


                icon_image.enabled = true;
                icon_image.sprite = item.icon;

                // Fits the icon within 150 by its longer side: 300×200 becomes 150×100. Smaller
                // icons keep their native size.
                Rect rect = item.icon.rect;
                // A square or wide icon over 150 scales by width; an icon of exactly 150 × 150
                // passes neither test and keeps its native size.
                if (rect.width > iconMaxSize && rect.width >= rect.height)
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
            }
        }
    }
}
