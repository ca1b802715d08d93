/*
 * Masks sensitive words with '*', using a word list loaded from a Resources text asset. InitHelper
 * reads comma-separated words, turns full-width characters into half-width, lower-cases them, and
 * groups them by first character in lexiconDict. Filter normalizes the input the same way. At each
 * position whose character begins a group, CheckLength finds the longest match, allowing symbols
 * other than CJK ideographs, ASCII digits and ASCII letters between a word's characters. The
 * matched span is then masked in the original text. Scan state lives in shared instance fields, so
 * overlapping Filter calls would overwrite each other's indexes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Hunter.Tool.DFA
{
    /// <summary>
    /// 敏感词首字母优化算法（Dictionary+List,暴力遍历List,词库顺序性敏感)
    /// </summary>
    public class DFAHelper
    {
        /// <summary>
        /// Created on first access through Instance, with no locking around creation.
        /// </summary>
        private static DFAHelper m_instance;
        /// <summary>
        /// 词库*.txt 资源路径
        /// </summary>
        public string m_lexicon_path = string.Empty;

        /// <summary>
        /// 词库首字词组
        /// </summary>
        private Dictionary<int, InitialGroup> lexiconDict = new Dictionary<int, InitialGroup>();

        /// <summary>
        /// 需要过滤检查的语句
        /// </summary>
        private string contentData = string.Empty;
        /// <summary>
        /// 检查内容语句当前索引
        /// 检查内容语句当前位置索引
        /// </summary>
        private int m_content_index = -1;
        /// <summary>
        /// Moves through contentData while a single word is being matched. CheckLength resets it to
        /// m_content_index before each word it tries.
        /// </summary>
        private int m_content_next_index = -1;

        /// <summary>
        /// 屏蔽字词组长度
        /// </summary>
        private int wordLength = 0;

        private char replaceChar = '*';

        private DFAHelper()
        {
        }

        public static DFAHelper Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new DFAHelper();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// DFAHelper Initialization
        /// </summary>
        /// <param name="txtPath">txt file direction</param>
        public void InitHelper(string txtPath)
        {
            // Calling this again adds words on top of those already loaded, because lexiconDict is
            // never cleared.
            m_lexicon_path = txtPath;
            LoadShieldContent();
        }

        /// <summary>
        /// load the 违禁词 Resources
        /// </summary>
        private void LoadShieldContent()
        {
            // With an empty path nothing is loaded, and Filter then returns the text unchanged.
            if (m_lexicon_path != string.Empty)
            {
                // If no TextAsset exists at the path, Resources.Load returns null and the next
                // line throws NullReferenceException.
                TextAsset textAsset = Resources.Load(m_lexicon_path) as TextAsset;
                string lexicon_str = textAsset.text.Replace("\r\n", string.Empty);
                string lexicon_dbc = ToDBC(lexicon_str);

                // Words are split only on commas: "ab,cd" gives "ab" and "cd". Empty pieces, such
                // as those from a trailing comma, are skipped below.
                string[] word = lexicon_dbc.Split(new char[] { ',' });
                foreach (string w in word)
                {
                    if (w.Length <= 0) continue;
                    // The key is the first normalized character. Words sharing it go into one
                    // InitialGroup in file order, and InitialGroup.Add drops duplicates.
                    int wordkey = (int)w[0];
                    if (!lexiconDict.ContainsKey(wordkey))
                    {
                        InitialGroup initialGroup = new InitialGroup();
                        lexiconDict.Add(wordkey, initialGroup);
                    }
                    lexiconDict[wordkey].Add(w);
                }
            }
        }

        /// <summary>
        /// 屏蔽敏感字符
        /// </summary>
        /// <param name="content">content</param>
        /// <returns></returns>
        public string Filter(string content)
        {
            // A null content is not caught here, so it throws inside ToDBC.
            if (content == string.Empty) return string.Empty;
            contentData = ToDBC(content);
            // Matching runs on the normalized copy, but masks are written into the caller's
            // original characters. The indexes line up because ToDBC maps one character to one
            // character.
            char[] newContent = content.ToCharArray();

            for (int i = 0; i < newContent.Length; i++)
            {
                m_content_index = i;
                char c = contentData[i];
                if (lexiconDict.ContainsKey((int)c))
                {
                    InitialGroup checkGroup = lexiconDict[(int)c];
                    // Reset before each check, because CheckLength only ever raises wordLength.
                    wordLength = 0;
                    if (CheckLength(checkGroup))
                    {
                        for (int j = 0; j < wordLength; j++)
                        {
                            newContent[j + m_content_index] = replaceChar;
                        }
                        // Skips past the masked span. For example, a length-3 match at i=2 masks
                        // positions 2 to 4, and after the loop's i++ the scan resumes at 5.
                        i = i + wordLength - 1;
                    }
                }
            }
            return new string(newContent);
        }

        /// <summary>
        /// 检测词组中词长度
        /// </summary>
        /// <param name="checkGroup">checkGroup</param>
        /// <returns></returns>
        private bool CheckLength(InitialGroup checkGroup)
        {
            bool find = false;
            // Tries every word in the group and keeps the longest span. If both "ab" and "abcd"
            // are listed, "abcd" text masks four characters.
            for (int i = 0; i < checkGroup.Count(); i++)
            {
                string word = checkGroup.GetWord(i);

                m_content_next_index = m_content_index;

                // A one-character word is its group's key, which already matched at
                // m_content_index. It gives length 1 unless a longer match was found.
                if (word.Length == 1)
                {
                    if (wordLength <= 0)
                        wordLength = 1;
                    find = true;
                    continue;
                }

                #region // 检测获取词组中词长度
                bool next = false;
                for (int j = 0; j < word.Length; j++)
                {
                    // The content ended before the word was complete, so this word does not match.
                    if (m_content_next_index >= contentData.Length)
                    {
                        next = true;
                        break;
                    }

                    // Scans forward from the current position. A matching character advances to
                    // the next letter of the word. A character that is not a CJK ideograph, digit
                    // or letter is skipped as filler. Any other character ends the attempt.
                    for (int t = m_content_next_index; t < contentData.Length; t++)
                    {
                        if (word[j] == contentData[t])
                        {
                            if (j == word.Length - 1)
                            {
                                find = true;
                                // The span includes skipped filler. For example, word "ab" in
                                // "a-b" at index 0 finishes at t=2, giving length 2-0+1=3, so the
                                // '-' is masked too.
                                int length = t - m_content_index + 1;
                                if (length > wordLength)
                                    wordLength = length;
                            }
                            // Each skipped filler also advanced this index, so it now equals t+1.
                            // The next letter of the word is searched just after this match.
                            m_content_next_index++;
                            break;
                        }
                        else if (!isCHS(contentData[t]) && !isNum(contentData[t]) && !isAlphabet(contentData[t]))
                        {
                            m_content_next_index++;
                            // When filler runs to the end of the content, the inner loop ends
                            // without a match. The next j then finds the index past the end and
                            // stops.
                            if (m_content_next_index >= contentData.Length)
                            {
                                break;
                            }
                            continue;
                        }
                        else
                        {
                            next = true;
                            break;
                        }
                    }

                    if (next)
                    {
                        break;
                    }
                }
                #endregion
            }
            return find;
        }

        /// <summary>
        /// 判断是否中文字符
        /// </summary>
        /// <param name="word">judge char</param>
        /// <returns></returns>
        private bool isCHS(char word)
        {
            // Covers U+4E00 to U+9FA5 of the CJK Unified Ideographs block. CJK punctuation falls
            // outside this range and is therefore treated as filler.
            int num = (int)word;
            return (num >= 0x4e00 && num <= 0x9fa5);
        }

        /// <summary>
        /// 判断是否数字
        /// </summary>
        /// <param name="word">judge char</param>
        /// <returns></returns>
        private bool isNum(char word)
        {
            int num = (int)word;
            // ASCII '0' through '9'.
            return (num >= 48 && num <= 57);
        }

        /// <summary>
        /// 判断是否英文字符
        /// </summary>
        /// <param name="word">judge char</param>
        /// <returns></returns>
        private bool isAlphabet(char word)
        {
            int num = (int)word;
            // ASCII 'a' to 'z' or 'A' to 'Z'.
            return (num >= 97 && num <= 122) || (num >= 65 && num <= 90);
        }

        /// <summary>
        /// ”将全角的英文字符变成半角的“转换成Unicode码
        /// </summary>
        /// <param name="input">input</param>
        /// <returns></returns>
        private string ToDBC(string input)
        {
            char[] sensitiveWord = input.ToCharArray();
            for (int i = 0; i < sensitiveWord.Length; i++)
            {
                // 12288 is the ideographic space U+3000, which becomes an ASCII space.
                if (sensitiveWord[i] == 12288)
                {
                    sensitiveWord[i] = (char)32;
                    continue;
                }
                // Full-width forms U+FF01 to U+FF5E are shifted down by 0xFEE0 to ASCII 0x21 to
                // 0x7E. For example, full-width 'A' (65313) becomes 65.
                if (sensitiveWord[i] > 65280 && sensitiveWord[i] < 65375)
                {
                    sensitiveWord[i] = (char)(sensitiveWord[i] - 65248);
                }
            }
            // Both the word list and the content pass through here, so lower-casing makes matching
            // ignore case.
            return new string(sensitiveWord).ToLower();
        }
    }

    /// <summary>
    /// 首字相同的词语集合
    /// </summary>
    class InitialGroup
    {
        /// <summary>
        /// Words in insertion order without duplicates. CheckLength reads them by index through
        /// Count and GetWord.
        /// </summary>
        private List<string> _group;
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public InitialGroup()
        {
            _group = new List<string>();
        }

        /// <summary>
        /// 增加方法
        /// </summary>
        /// <param name="add_str"></param>
        public void Add(string add_str)
        {
            if (_group.Contains(add_str))
                return;
            _group.Add(add_str);
        }

        /// <summary>
        /// 删除方法
        /// </summary>
        /// <param name="delete_str"></param>
        public void Delete(string delete_str)
        {
            if (_group.Contains(delete_str))
                _group.Remove(delete_str);
        }

        /// <summary>
        /// 清除集合所有的词
        /// </summary>
        public void Clear()
        {
            _group.Clear();
        }

        /// <summary>
        /// 返回数组长度
        /// </summary>
        /// <returns></returns>
        public int Count()
        {
            return _group.Count;
        }

        /// <summary>
        /// 输出词
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns></returns>
        public string GetWord(int index)
        {
            // An index past the end logs an error and returns null. A negative index is not
            // checked and throws from the list indexer.
            if (index >= _group.Count)
            {
                Debug.LogError("index is out of count");
                return null;
            }
            return _group[index];
        }
    }
}
