/*
 * Shows a two-option choice box with one option highlighted and its key tips.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Solvenex
{
    public class DialogBoxSelection : MonoBehaviour
    {

        List<TextMeshProUGUI> text_list;
        public List<Image> menu_list;
        public List<Image> bg_image;
        public KeyTipsUI keyTips;

        void Start()
        {
        }

        /// <summary>
        /// Hides every highlight and background, then shows only those at index; menu_list and
        /// bg_image must be the same length, and index must be valid in both.
        /// </summary>
        public void ShowSelected(int index , bool isUseJoystic)
        {
            for (int i = 0; i < menu_list.Count; i++)
            {
                menu_list[i].enabled = false;
                bg_image[i].enabled = false;
            }
            menu_list[index].enabled = true;
            bg_image[index].enabled = true;
            keyTips.ShowInGame(isUseJoystic);
        }

        /// <summary>
        /// Finds the two option labels from the select_0 and select_1 children on first use, so
        /// index can only be 0 or 1.
        /// </summary>
        public void SetText(int index, string text)
        {
            if (text_list == null)
            {
                text_list = new List<TextMeshProUGUI>();
                text_list.Add(transform.Find("select_0/select_text").GetComponent<TextMeshProUGUI>());
                text_list.Add(transform.Find("select_1/select_text").GetComponent<TextMeshProUGUI>());
            }
            text_list[index].text = text;
            keyTips.tips_str = UITextCtrl.Instance.continues_str;
        }
    }
}
