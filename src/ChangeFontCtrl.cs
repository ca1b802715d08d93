/*
 * Swaps the fonts of every text component under ui_obj, either in place or by converting legacy UI
 * Text into TextMeshPro. The parameterless ChangeFontOnNormal sets font_size_scale and then walks
 * the hierarchy recursively, giving each plain Text target_font and a scaled size.
 * ChangeUGUITextToTextPro replaces each Text with a TextMeshProUGUI that uses font_asset, and
 * GetAlignment translates its anchor. ChangeTextProOverflowMode and ChangeTextProFont then adjust
 * TextMeshProUGUI components that already exist. The GameObject overload of ChangeFontOnNormal
 * relies on font_size_scale, which stays 0 until the parameterless version runs, so calling the
 * overload first would set every size to 0.
 */
using UnityEngine;
using LitJson;
using UnityEngine.Networking;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using TMPro;

namespace Solvenex
{
    public class ChangeFontCtrl : MonoBehaviour
    {
        public Font origin_font;
        public Font target_font;
        public GameLanguage language;
        public GameObject ui_obj;
        public bool isChangeFontSize;
        /// <summary>
        /// Multiplier applied to each converted Text size. Only the parameterless
        /// ChangeFontOnNormal writes it.
        /// </summary>
        private float font_size_scale;
        public float outline_scale = 1.0f;
        public float outline_width = 0.08f;
        public bool isSetAligment;
        public TMP_FontAsset font_asset;

        public void ChangeFontOnNormal() 
        {
            if (isChangeFontSize)
            {
                // Worked example: a target size of 32 over an origin size of 16 gives 2.0, so a
                // Text of size 14 becomes 28.
                font_size_scale = (float)target_font.fontSize / (float)origin_font.fontSize;
            }
            else
            {
                font_size_scale = 1;
            }
            Debug.Log("ChangeFontOnNormal : " + font_size_scale);
            ChangeFontOnNormal(ui_obj);
        }

        public void ChangeFontOnNormal(GameObject obj)
        {
            Text text = obj.GetComponent<Text>();
            if (text != null)
            {
                UILanguageText ui_language_text = text.GetComponent<UILanguageText>();

                // Texts that carry a UILanguageText keep their font and size, but their children
                // are still visited by the loop below.
                if (ui_language_text == null)
                {
                    text.font = target_font;
                    // FloorToInt truncates the result, so a scale of 0.75 turns size 15 (11.25)
                    // into 11.
                    text.fontSize = Mathf.FloorToInt(text.fontSize * font_size_scale);
                }
            }

            // Enumerating a Transform yields its direct children whether or not they are active,
            // so the recursion reaches the whole subtree.
            foreach (Transform child in obj.transform)
            {
                ChangeFontOnNormal(child.gameObject);
            }
        }

        public void ChangeTextProOverflowMode()
        {
            // Passing true includes inactive objects, so hidden panels are updated as well.
            TextMeshProUGUI[] texts = ui_obj.GetComponentsInChildren<TextMeshProUGUI>(true);

            foreach (TextMeshProUGUI text in texts)
            {
                text.enableWordWrapping = true;
                text.overflowMode = TextOverflowModes.Overflow;
                if (isSetAligment)
                {
                    text.alignment = TextAlignmentOptions.Center;
                }

                Material mat = text.materialForRendering; 
                mat.SetFloat("_OutlineWidth", outline_width);
            }
        }

        public void ChangeUGUITextToTextPro() 
        {
            // All Text components, including inactive ones, are collected before any of them is
            // replaced.
            Text[] texts = ui_obj.GetComponentsInChildren<Text>(true);

            foreach (Text text in texts)
            {
                GameObject obj = text.gameObject;
                RectTransform rect_trans = text.GetComponent<RectTransform>();
                // The rect, string and Outline are captured here because the Text that holds them
                // is destroyed before the TextMeshProUGUI is added.
                Vector3 pos = rect_trans.localPosition;
                Vector3 size = (Vector3)rect_trans.sizeDelta;
                string text_str = text.text;
                Outline outline = text.GetComponent<Outline>();

                DestroyImmediate(text.GetComponent<UILanguageText>());
                // DestroyImmediate is needed because Destroy would only take effect at the end of
                // the frame, and a GameObject cannot hold a second Graphic component while the
                // Text is still on it.
                DestroyImmediate(text);

                TextMeshProUGUI text_pro = obj.AddComponent<TextMeshProUGUI>();
                text_pro.font = font_asset;
                text_pro.color = text.color;
                text_pro.fontSize = (float)text.fontSize;

                // A legacy spacing of exactly 1 maps to TextMeshPro's 0, and any other value
                // becomes the fixed -8.
                if (text.lineSpacing == 1)
                {
                    text_pro.lineSpacing = 0;
                }
                else
                {
                    text_pro.lineSpacing = -8;
                }
                
                text_pro.enableWordWrapping = true;
                text_pro.overflowMode = TextOverflowModes.Overflow;
                text_pro.richText = text.supportRichText;
                text_pro.alignment = GetAlignment(text.alignment);
                text_pro.enableAutoSizing = text.resizeTextForBestFit;
                text_pro.fontSizeMax = (float)text.resizeTextMaxSize;
                text_pro.fontSizeMin = (float)text.resizeTextMinSize;
                text_pro.text = text_str;

                // The captured size and position are applied again after the layout is marked
                // dirty, so the new component keeps the old rect.
                text_pro.SetLayoutDirty();
                rect_trans.sizeDelta = (Vector2)size;
                rect_trans.localPosition = pos;

                // The legacy Outline effect is removed, and none of its settings are copied to the
                // new text.
                DestroyImmediate(outline);
            }
        }

        /// <summary>
        /// Maps all nine TextAnchor values to their TextMeshPro counterparts. The middle row maps
        /// to Left, Center and Right, and Center is the fallback for any other input.
        /// </summary>
        TextAlignmentOptions GetAlignment(TextAnchor text_anchor)
        {
            TextAlignmentOptions alignment = TextAlignmentOptions.Center;

            switch (text_anchor)
            {
                case TextAnchor.UpperLeft:
                    alignment = TextAlignmentOptions.TopLeft;
                    break;
                case TextAnchor.UpperCenter:
                    alignment = TextAlignmentOptions.Top;
                    break;
                case TextAnchor.UpperRight:
                    alignment = TextAlignmentOptions.TopRight;
                    break;
                case TextAnchor.MiddleLeft:
                    alignment = TextAlignmentOptions.Left;
                    break;
                case TextAnchor.MiddleCenter:
                    alignment = TextAlignmentOptions.Center;
                    break;
                case TextAnchor.MiddleRight:
                    alignment = TextAlignmentOptions.Right;
                    break;
                case TextAnchor.LowerLeft:
                    alignment = TextAlignmentOptions.BottomLeft;
                    break;
                case TextAnchor.LowerCenter:
                    alignment = TextAlignmentOptions.Bottom;
                    break;
                case TextAnchor.LowerRight:
                    alignment = TextAlignmentOptions.BottomRight;
                    break;
            }

            return alignment;
        }

        public void ChangeTextProFont()
        {
            // Only the font asset changes here; size, alignment and material settings are left as
            // they are.
            TextMeshProUGUI[] texts = ui_obj.GetComponentsInChildren<TextMeshProUGUI>(true);

            foreach (TextMeshProUGUI text in texts)
            {
                text.font = font_asset;

            }
        }
    }

}
