/*
 * Checks whether text is all digits or a parseable date, and resolves keyword words to codes from
 * the keyword records loaded through KeyWordBP. The keyword map is rebuilt from the database on
 * every lookup.
 */
namespace Ufida.T.TUFO.BP.Common
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 参数类
    /// </summary>
    public class ParamerUtil
    {
        /// <summary>
        /// 返回验证是否为int
        /// </summary>
        /// <param name="str">待验证的参数</param>
        /// <returns>true/false</returns>
        public static bool StrIsInt(string str)
        {
            bool blog = true;
            // Length is read before the empty check, so a null argument throws instead of
            // returning false.
            int len = str.Length;

            if (str != string.Empty)
            {
                for (int j = 0; j < len; j++)
                {
                    // char.IsNumber accepts any Unicode numeric character, not only 0-9. A sign,
                    // space or decimal point fails, so "12" is true and "-1" and "1.5" are false,
                    // while long digit runs pass even beyond the range of int.
                    if (!char.IsNumber(str, j))
                    {
                        blog = false;
                        break;
                    }
                }
            }
            else
            {
                blog = false;
            }

            return blog;
        }

        /// <summary>
        /// 验证日期是否有效。
        /// </summary>
        /// <param name="date">待验证日期</param>
        /// <returns>true/false</returns>
        public static bool ValidateDate(string date)
        {
            try
            {
                // Parsing follows the current culture, and any exception, including one from a
                // null argument, becomes false.
                DateTime TestDate = DateTime.Parse(date);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 返回keyword字典
        /// </summary>
        /// <returns>keyword字典</returns>
        protected static Dictionary<string, string> ReturnKeyWordList()
        {
            Dictionary<string, string> dicKeyWord = new Dictionary<string, string>();

            System.Collections.IList keyWordsList = KeyWordBP.FindList(string.Empty);

            foreach (Ufida.T.GL.DTO.AccessDataFunc.KeyWordDTO item in keyWordsList)
            {
                // Maps each keyword's Word to its Code; Add throws if two keywords share a Word,
                // compared case-sensitively.
                dicKeyWord.Add(item.Word, item.Code);
            }

            return dicKeyWord;
        }

        /// <summary>
        /// 据key去val.
        /// </summary>
        /// <param name="key">关键字</param>
        /// <returns>关键字对应的</returns>
        public static string ReturnKeyValueByWord(string key)
        {
            Dictionary<string, string> keyWordList = ReturnKeyWordList();
            string value = string.Empty;

            // On a miss TryGetValue overwrites value with null, so an unknown word returns null,
            // not the empty string it started as; a null key throws.
            if (keyWordList.TryGetValue(key, out value))
            {
                return value;
            }
            else
            {
                return value;
            }
        }
    }
}
