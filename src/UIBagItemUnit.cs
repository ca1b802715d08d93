/*
 * Displays one bag slot. SetItem defers the update to the end of the frame, then hides the icon
 * when it is null or shows it fitted inside a 70-unit box. The count appears only when it is above
 * 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Solvenex
{
    public class UIBagItemUnit : MonoBehaviour
    {
        public Image bg_sprite;
        public Image icon_sprite;
        public TextMeshProUGUI num_text;
        public Sprite transparent;
        private int iconMaxSize = 70;

        private void Start()
        {
            num_text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
        }

        private IEnumerator DelaySet(Sprite icon, int num)
        {
            yield return new WaitForEndOfFrame();
            
            if (null == icon)
            {
                icon_sprite.enabled = false;
            }
            else
            {
                icon_sprite.sprite = icon;

                Rect iconSize = icon.rect;
                // The larger side is scaled to 70 and the ratio kept, so a 140x70 sprite becomes
                // 70x35 and a 50x100 one becomes 35x70. Sprites within 70 keep their native size.
                if (iconSize.width > iconMaxSize && iconSize.width >= iconSize.height)
                {
                    icon_sprite.rectTransform.sizeDelta = new Vector2(iconMaxSize, iconMaxSize * iconSize.height / iconSize.width);
                }
                else if (iconSize.height > iconMaxSize)
                {
                    icon_sprite.rectTransform.sizeDelta = new Vector2(iconMaxSize * iconSize.width / iconSize.height, iconMaxSize);
                }
                else
                {
                    icon_sprite.SetNativeSize();
                }
                yield return new WaitForEndOfFrame();

                icon_sprite.enabled = true;
            }
            if(num > 1)
            {
                num_text.text = num.ToString();
            }
            else
            {
                num_text.text = string.Empty;
            }
        }

        /// <summary>
        /// Because this starts a coroutine, the object must be active. Several calls in one frame
        /// run in call order, so the last one wins.
        /// </summary>
        public void SetItem(Sprite icon, int num)
        {
            StartCoroutine(DelaySet(icon, num));
        }

        public void ScaleItem(Vector3 scale)
        {
            transform.localScale = scale;
        }
    }
}
