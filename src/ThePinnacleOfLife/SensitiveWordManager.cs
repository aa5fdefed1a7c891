/*
 * Detects banned words from configuration in a string and can mask them, using a character trie
 * built from nested Hashtables. The shared instance builds the trie once from the ConfigMaskWords
 * entries, either by an explicit call or lazily on the first check. CheckFilterWordAndReplace
 * scans the text from each start position and asks CheckFilterWord for the longest banned word
 * beginning there. On a match it masks that word if asked and jumps past it; otherwise it moves on
 * one character.
 */
using System.Collections;
using System.Text;

namespace ThePinnacleOfLife
{
    // 敏感词管理器
    public class SensitiveWordManager
    {
        // 单例
        private static SensitiveWordManager s_instance;
        public static SensitiveWordManager GetInstance
        {
            get
            {
                return s_instance ?? (s_instance = new SensitiveWordManager());
            }
        }

        // 屏蔽词map
        private Hashtable m_WordMap;

        // 敏感词是否初始化
        private bool m_HasInitWordMap;

        // 初始化敏感词屏蔽语
        public void InitializeWordMap()
        {
            if (m_HasInitWordMap) return;

            // Each node maps a char to its child node and also holds the string key "isEnd", which
            // is 1 when a word ends at that node and 0 otherwise. Char keys and the string key
            // never collide.
            m_WordMap = new Hashtable(ConfigMaskWords.GetWordsTotalCount / 2);

            ConfigMaskWords.ForeachConfig((item) =>
            {
                string wordStr = item.MaskWord;

                Hashtable curMap = m_WordMap;
                for (int i = 0, imax = wordStr.Length; i < imax; i++)
                {
                    char keyChar = wordStr[i];
                    if (curMap.ContainsKey(keyChar))
                    {
                        curMap = (Hashtable)curMap[keyChar];

                    }
                    else
                    {
                        Hashtable newMap = new Hashtable();
                        newMap.Add("isEnd", 0);
                        curMap.Add(keyChar, newMap);
                        curMap = newMap;
                    }

                    // The last node is marked rather than given a separate leaf. This lets a word
                    // that is a prefix of a longer one, such as ab inside abcd, still count as a
                    // full match. An empty word marks nothing.
                    if (i == wordStr.Length - 1)
                    {
                        if (curMap.ContainsKey("isEnd"))
                        {
                            curMap["isEnd"] = 1;
                        }
                        else
                        {
                            curMap.Add("isEnd", 1);
                        }
                    }
                }
                return true;
            });

            m_HasInitWordMap = true;
        }

        // 检查敏感词
        private int CheckFilterWord(string txt, int beginIndex)
        {
            if (!m_HasInitWordMap) InitializeWordMap();
            int endLength = 0;
            int length = 0;
            Hashtable curMap = m_WordMap;

            // Follows the trie from beginIndex until a character has no child. With the words ab
            // and abcd and the text abcx, the walk matches a, then b (which ends a word, so
            // endLength becomes 2), then c, stops at x, and returns 2.
            for (int i = beginIndex; i < txt.Length; i++)
            {
                char keyChar = txt[i];
                Hashtable nextMap = (Hashtable)curMap[keyChar];
                if (nextMap == null) break;
                length++;
                if ((int)nextMap["isEnd"] == 1)
                {
                    endLength = length;
                }
                curMap = nextMap;
            }

            // Returns the length of the longest word that ended, or 0 when none did, so partial
            // prefix matches are never masked.
            return endLength;
        }

        // 检查敏感词并处理敏感词
        public bool CheckFilterWordAndReplace(string txt, out string rst, bool needReplace = false, char replaceChar = '*')
        {
            int index = 0;
            StringBuilder builder = new StringBuilder(txt);
            rst = string.Empty;
            bool isFlag = false;

            int txtLength = txt.Length;
            // Matches never overlap, because the index jumps past each one. With the word ab,
            // needReplace true and the text xaby, rst becomes x**y and the method returns true.
            // When needReplace is false, rst is the text unchanged.
            while (index < txtLength)
            {
                int filterWordLength = CheckFilterWord(txt, index);
                if (filterWordLength > 0)
                {
                    if (needReplace)
                    {
                        for (int wordIndex = 0; wordIndex < filterWordLength; wordIndex++)
                        {
                            builder[index + wordIndex] = replaceChar;
                        }
                    }
                    index += filterWordLength;
                    isFlag = true;
                }
                else
                {
                    index++;
                }
            }
            rst = builder.ToString();
            return isFlag;
        }
    }
}
