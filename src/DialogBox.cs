/*
 * Drives a speech bubble that follows a world transform on screen and types its text one character
 * at a time, keeping colour tags balanced while the text is partly typed. ShowContent picks the
 * sizes of the box and text area from the content length and the language. It strips tags through
 * cleanText, which fills colorTextIndexList and colorList, and resets the typing state. Each
 * frame, Update projects the followed transform through the main camera into the UI camera, then
 * appends the next character when the interval has passed. EndTaking jumps straight to the full
 * text, and HideDialog parks the box and marks it free for reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Solvenex
{
    public class DialogBox : MonoBehaviour
    {
        Text contentText;

        public RectTransform bgTransform;

        /// <summary>
        /// ShowContent multiplies a character count by FontSize to get the text area width and by
        /// BoxSize to get the background width.
        /// </summary>
        private const float FontSize = 31.5f;
        private const float BoxSize = 36.5f;
        /// <summary>
        /// Up to MinFontNum characters use the one-line layout, and up to MaxFontNum use the
        /// two-line layout, which English and other non-CJK languages widen to 80.
        /// maxFontNumPerLine caps the characters per line. Update also compares against MaxFontNum
        /// to turn on best fit.
        /// </summary>
        private const int MinFontNum = 16;
        private const int maxFontNumPerLine = 20;
        private const int MaxFontNum = 60;

        /// <summary>
        /// HideDialog moves a hidden box here.
        /// </summary>
        private Vector3 farPos = new Vector3(10000, 10000, 10000);

        private Vector2 contentOffset = new Vector2(20, -10);

        /// <summary>
        /// Once true, Update stops typing and, if hiding was requested, starts the hide countdown.
        /// </summary>
        [NonSerialized] public bool isTalkingEnd = false;
        int currentIndex = 0;

        string content = null;
        string origin_content = null;

        const float interval_time_base = 0.05f;
        /// <summary>
        /// Seconds between typed characters; ShowContent overwrites it for each language.
        /// </summary>
        float interval_time = 0.06f;
        /// <summary>
        /// Time.time at which the next character is due; 0 makes the first character appear on the
        /// next Update.
        /// </summary>
        float timer = 0;

        KeyTipsUI key_tips_ui = null;
        /// <summary>
        /// True while the box is free in the pool. Update returns at once in that state, and
        /// DialogBoxMgr clears it when it hands the box out.
        /// </summary>
        [NonSerialized] public bool isCanReuse = true;

        /// <summary>
        /// DialogBoxMgr orders sibling boxes by this value, placing higher values earlier among the
        /// siblings.
        /// </summary>
        [NonSerialized] public int index = 0;

        private Transform show_dialog_transfrom;

        /// <summary>
        /// HideTimer counts down from HideTime only after typing ends and only when m_isNeedHide is
        /// set.
        /// </summary>
        private float HideTimer = 0;
        private float HideTime = 2.5f;
        bool m_isNeedHide = true;
        void Awake()
        {
            // The prefab must have a child named "KeyTips" carrying a KeyTipsUI, or this line
            // throws.
            key_tips_ui = transform.Find("KeyTips").GetComponent<KeyTipsUI>();
            key_tips_ui.tips_str = UITextCtrl.Instance.continues_str;
        }

        void Update()
        {
            if (isCanReuse)
            {
                return;
            }
            if (Camera.main == null)
            {
                return;
            }
            if (show_dialog_transfrom == null)
            {
                return;
            }

            // Both cameras are needed each frame because the bubble follows a moving world
            // transform; z is then fixed so the box sits at a set depth in UI space.
            Vector3 screen_pos = Camera.main.WorldToScreenPoint(show_dialog_transfrom.position);
            Vector3 ui_pos = UIMgr.Instance.uiCamera.ScreenToWorldPoint(screen_pos);
            ui_pos.z = -0.1f;
            transform.position = ui_pos;

            if (!isTalkingEnd)
            {
                if (Time.time >= timer)
                {

                    // The next deadline is measured from now rather than from the old deadline, so
                    // at most one character is added per frame and a slow frame delays typing
                    // instead of catching up.
                    timer = Time.time + interval_time;

                    // Characters whose clean-text position lies in [list[2k], list[2k+1]) are
                    // wrapped in colorList[k], one tag pair per character, so partly typed text
                    // never has an unclosed tag. For "a<color=red>bc</color>d" the list is [1,3]:
                    // b and c are red, and reaching d advances the colour index.
                    if ((color_index * 2 < colorTextIndexList.Count) && (currentIndex >= colorTextIndexList[color_index * 2]) && (color_index * 2 + 1 < colorTextIndexList.Count) && (currentIndex < colorTextIndexList[color_index * 2 + 1]))
                    {
                        contentText.text += ("<color=" + colorList[color_index] + ">" + content[currentIndex] + "</color>");
                    }
                    else if ((color_index * 2 + 1 < colorTextIndexList.Count) && (currentIndex >= colorTextIndexList[color_index * 2 + 1]))
                    {
                        // This character sits past the current span's end position, so it is
                        // written plain and the next start/end pair becomes current.
                        contentText.text += content[currentIndex];
                        color_index++;
                    }
                    else
                    {
                        contentText.text += content[currentIndex];
                    }


                    // Once the typed index passes 80 for Japanese or MaxFontNum otherwise, best
                    // fit lets the font shrink within the 28 to 35 range set in ShowContent.
                    if (GameSettingMgr.singleton.language == GameLanguage.Japanese)
                    {
                        if (currentIndex > 80)
                        {
                            contentText.resizeTextForBestFit = true;
                        }
                    }
                    else
                    {
                        if (currentIndex > MaxFontNum)
                        {
                            contentText.resizeTextForBestFit = true;
                        }
                    }
                    currentIndex += 1;
                }

                // After the last clean character, typing ends and the index is reset for the next
                // ShowContent.
                if (currentIndex >= content.Length)
                {
                    isTalkingEnd = true;
                    currentIndex = 0;
                }

            }
            else
            {
                if (m_isNeedHide)
                {
                    HideTimer -= Time.deltaTime;
                    if (HideTimer <= 0)
                    {
                        HideDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Needs a non-null content and Camera.main, which is used directly below. Layout is chosen
        /// from the raw length, before "\\n" is replaced and tags are stripped, so tag characters
        /// count towards the size.
        /// </summary>
        public void ShowContent(Transform tip_tran, string content, bool isNeedHide, bool isUseJoystick = false, bool isNeedTurn = false)
        {

            if (contentText == null)
            {
                contentText = transform.Find("content").GetComponent<Text>();
            }

            // Best fit starts off on every show; Update turns it back on only for long text.
            contentText.resizeTextForBestFit = false;

            // Both branches leave contentOffset.x at 0, so turning only mirrors the background
            // horizontally.
            if (isNeedTurn)//对话方向翻面
            {
                bgTransform.localScale = new Vector3(-1, 1, 1);
                contentOffset.x = 0;
            }
            else
            {
                bgTransform.localScale = Vector3.one;
                contentOffset.x = 0;
            }



            isCanReuse = false;
            show_dialog_transfrom = tip_tran;

            int content_lenth = content.Length;
            Vector2 sz = new Vector2();
            Vector2 bgsz = new Vector2();
            // pos starts from the background's unchanged local position and ends as the key tips
            // position, so repeated calls do not accumulate offsets.
            Vector2 pos = bgTransform.localPosition;//背景位置
            int maxFontNum = MaxFontNum;

            // Chinese and Japanese type at 0.05 s per character; other languages type at 0.025 s
            // and allow up to 80 characters before the fixed large layout.
            if (GameSettingMgr.singleton.language == GameLanguage.SimplifiedChinese || GameSettingMgr.singleton.language == GameLanguage.Japanese)
            {
                interval_time = interval_time_base;
                contentOffset.y = 0;

                contentText.resizeTextMinSize = 28;
                contentText.resizeTextMaxSize = 35;
            }
            else
            {
                interval_time = 0.025f;
                contentOffset.y = 0;

                maxFontNum = 80;
                contentText.resizeTextMinSize = 28;
                contentText.resizeTextMaxSize = 35;
            }
            // One-line layout, never narrower than 8 characters. For example, 5 characters give
            // faceValue 8, a text width of 252, a box width of 292, and pos.x moved by 146 - 35 =
            // 111.
            if (content_lenth <= MinFontNum)
            {
                int faceValue = content_lenth < 8 ? 8 : content_lenth;


                sz.x = faceValue * FontSize;
                sz.y = 70;
                bgsz.x = faceValue * BoxSize;
                bgsz.y = 150;
                pos.x = pos.x + bgsz.x / 2 - 35;

                key_tips_ui.transform.localScale = Vector3.one;
            }
            else if (content_lenth <= maxFontNum)
            {
                // Two lines of about half the characters each, clamped to 16..20. For example, 30
                // characters give 15, raised to 16, for a text width of 504 and a box width of
                // 584. 50 characters give 25, capped at 20, for a text width of 630 and a box
                // width of 730.
                int show_num = content_lenth / 2;
                if (show_num < MinFontNum)
                {
                    show_num = MinFontNum;
                }
                else if (show_num > maxFontNumPerLine)
                {
                    show_num = maxFontNumPerLine;
                }
                sz.x = show_num * FontSize;
                sz.y = 130;
                bgsz.x = show_num * BoxSize;
                bgsz.y = 250;
                // contentOffset.y was just set to 0, so this effectively assigns 60.
                contentOffset.y += 60;
                pos.x = pos.x + bgsz.x / 2 - 40;
                pos.y += 22;

                key_tips_ui.transform.localScale = new Vector3(1.2f, 1.2f, 1);
            }
            else
            {
                // Longer text gets a fixed size; best fit is what keeps it inside.
                sz.x = 600;
                sz.y = 190;
                bgsz.x = 710;
                bgsz.y = 300;
                contentOffset.y += 80;
                pos.x = pos.x + bgsz.x / 2 - 40;
                pos.y += 25;

                key_tips_ui.transform.localScale = new Vector3(1.2f, 1.2f, 1);
            }
            bgTransform.sizeDelta = bgsz;
            contentText.rectTransform.sizeDelta = sz;
            contentText.rectTransform.anchoredPosition = new Vector3(contentOffset.x, contentOffset.y);

            contentText.text = string.Empty;
            // Literal backslash-n sequences become real line breaks. The tagged text is kept for
            // EndTaking, and the clean text is what Update types.
            origin_content = content.Replace("\\n","\n");
            this.content = cleanText(origin_content);
            isTalkingEnd = false;
            currentIndex = 0;
            timer = 0;
            HideTimer = HideTime;
            m_isNeedHide = isNeedHide;
            Vector3 screen_pos = Camera.main.WorldToScreenPoint(show_dialog_transfrom.position);
            Vector3 ui_pos = UIMgr.Instance.uiCamera.ScreenToWorldPoint(screen_pos);
            ui_pos.z = 0;
            transform.position = ui_pos;

            // The key tips appear only when the box waits for input instead of hiding itself.
            if (!isNeedHide)
            {
                key_tips_ui.gameObject.SetActive(true);
                key_tips_ui.GetComponent<RectTransform>().localPosition = pos;
            }
            else
            {
                key_tips_ui.gameObject.SetActive(false);
            }

            if (!isNeedHide)
            {
                if (key_tips_ui.tips_str == null)
                {
                    key_tips_ui.tips_str = UITextCtrl.Instance.continues_str;
                }
                key_tips_ui.ShowInGame(isUseJoystick);
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Shows the full tagged text at once, so rich text renders complete; if hiding was
        /// requested, the countdown then starts in Update.
        /// </summary>
        public void EndTaking()
        {
            isTalkingEnd = true;
            contentText.text = origin_content;
            timer = 0;
            currentIndex = 0;
        }

        /// <summary>
        /// Frees the box for DialogBoxMgr to reuse and moves it out of view.
        /// </summary>
        public void HideDialog()
        {
            isCanReuse = true;
            isTalkingEnd = true;
            gameObject.SetActive(false);
            transform.localPosition = farPos;
            key_tips_ui.StopEffect();
        }

        /// <summary>
        /// Alternating start and end positions in the clean text; pair k is coloured with
        /// colorList[k].
        /// </summary>
        List<int> colorTextIndexList;//着色文本所在的索引数组
        List<string> colorList;
        int color_index;
        /// <summary>
        /// Returns the text with every &lt;...&gt; sequence removed, recording the clean length at
        /// each '&lt;'. For "a&lt;color=red&gt;bc&lt;/color&gt;d", colorList becomes ["red"], the
        /// index list becomes [1,3], and the result is "abcd". Every tag adds a position, whatever
        /// it is.
        /// </summary>
        string cleanText(string text)
        {//清理标签方法
            if (colorTextIndexList == null)
            {
                colorTextIndexList = new List<int>();
            }
            colorTextIndexList.Clear();

            if (colorList == null)
            {
                colorList = new List<string>();
            }
            colorList.Clear();
            color_index = 0;

            // Each piece after a "<color=" holds the colour value up to its first '>'.
            string[] strs = text.Split(new string[] { "<color=" }, StringSplitOptions.None);//颜色标签
            if (strs.Length > 1)
            {
                for (int i = 0; i < strs.Length; i++)
                {
                    if (strs[i].Contains(">"))
                    {
                        int index = strs[i].IndexOf(">");
                        colorList.Add(strs[i].Substring(0, index));
                    }

                }
            }

            // While inside a tag, characters are dropped until the closing '>'.
            bool startTag = false;
            string content = string.Empty;
            foreach (char c in text)
            {
                if (c == '<')
                {
                    startTag = true;
                    colorTextIndexList.Add(content.Length);
                    continue;
                }
                if (c == '>')
                {
                    startTag = false;
                    continue;
                }
                if (startTag)
                {
                    continue;
                }
                content += c;
            }

            return content;
        }
    }
}
