/*
 * Merges formulas that differ only in their account into one formula over a comma-separated
 * account list, so one grouped query serves many cells. It then splits the grouped result back
 * into one entry per account. The literal token "code" stands in for the account in keys.
 * ChangeFormulaListToAccountCollection writes that token and ChangRsultToFormulaValue replaces it
 * with each real code. Argument arrays carry the account(s) in element 0 and the key text in their
 * last element.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Ufida.T.EAP.Data;
using Ufida.T.TUFO.BP.Common;

namespace Ufida.T.TUFO.BP.Optimization
{
    public class AccountOptimization
    {
        /// <summary>
        /// 把公式组变成按科目合并的公式集合
        /// </summary>
        /// <param name="pars"></param>
        /// <returns></returns>
        public static Dictionary<string, string[]> ChangeFormulaListToAccountCollection(Dictionary<string, string[]> pars)
        {
            // Only formulas OptimizationConfig marks as ACCOUNT are merged; the rest pass through
            // unchanged. Argument arrays are modified in place, so pars is altered too. Entries
            // with the same key throw on Add.
            Dictionary<string, string[]> rs = new Dictionary<string, string[]>();
            string strArgv = string.Empty;
            string strAccounts = string.Empty;
            foreach (KeyValuePair<string, string[]> de in pars)
            {
                string[] argv = de.Value;

                string strFormulaName = FormulaUtil.GetFormulName(argv);
                if (OptimizationConfig.FormulaNeedOptimization(strFormulaName) != FormulaConst.OptimizationType.ACCOUNT)
                {
                    rs.Add(de.Key, de.Value);
                    continue;
                }
                strArgv = argv[0] + ",";
                int argvLength = argv.Length;
                // A last element that already contains "code" marks an entry absorbed by an
                // earlier group. Such an entry is skipped and never added to rs, which is how
                // merged duplicates disappear.
                if (argv[argvLength - 1].IndexOf("code") == -1)
                {
                    // 把key中科目换成code
                    argv[argvLength - 1] = ReplaceFirst(argv[argvLength - 1], argv[0]);
                    foreach (KeyValuePair<string, string[]> sde in pars)
                    {
                        // Each unmerged entry that CompareArrayequals matches gives its accounts,
                        // which are appended unless CheckCharInString already finds them. That
                        // entry is then marked with "code" so the outer loop drops it later.
                        if (sde.Value[sde.Value.Length - 1].IndexOf("code") == -1 && FormulaUtil.CompareArrayequals(argv, sde.Value, out strAccounts))
                        {
                            foreach (string strAccount in strAccounts.Split(','))
                                if (!FormulaUtil.CheckCharInString(strArgv, strAccount))
                                    strArgv = strArgv + strAccount + ",";
                            sde.Value[sde.Value.Length - 1] = ReplaceFirst(sde.Value[sde.Value.Length - 1], sde.Value[0]); ;
                        }
                    }
                    string strNewKey = ReplaceFirst(de.Key, de.Value[0]);
                    // Starting from "1001," and absorbing 1002 gives "1001,1002," which is trimmed
                    // to "1001,1002" and becomes the merged formula's account argument.
                    argv[0] = strArgv.TrimEnd(',');
                    argv[argvLength - 1] = strNewKey;
                    rs.Add(strNewKey, argv);
                }
            }

            return rs;
        }


        /// <summary>
        /// 替换第一次出现的科目代码
        /// </summary>
        /// <param name="oldString"></param>
        /// <param name="oldValue"></param>
        /// <returns></returns>
        private static string ReplaceFirst(string oldString, string oldValue)
        {
            StringBuilder sb = new StringBuilder(oldString);
            // oldValue must occur in oldString. If it does not, index is -1 and
            // StringBuilder.Replace throws. Only the characters of that first match are replaced.
            int index = oldString.IndexOf(oldValue);
            sb.Replace(oldValue, "code", index, oldValue.Length);
            return sb.ToString();
        }

        /// <summary>
        /// 把计算出来结果存入公式key,value中
        /// </summary>
        /// <param name="key">公式key</param>
        /// <param name="tab">计算结果集</param>
        /// <param name="strAccountcodes">以逗号隔开的科目</param>
        /// <returns></returns>
        public static Dictionary<string, string> ChangRsultToFormulaValue(string key, UFTable tab, string strAccountcodes)
        {
            // Each table row is read as account code in column 0 and value in column 1, and "code"
            // in the key is replaced with that account. An empty account list leaves accounts null
            // and the loops that use it do nothing.
            Dictionary<string, string> rs = new Dictionary<string, string>();
            string[] accounts = null;
            int accountsLength = 0;
            // 这个是为了解决查询数据库后，没有返回值的情况
            if (!string.IsNullOrEmpty(strAccountcodes))
            {
                accounts = strAccountcodes.Split(',');
                accountsLength = accounts.Length;
            }

            // 如果结果为空话，则所有公式为0
            if (tab == null || tab.DataTable.Rows.Count == 0)
            {
                for (int i = 0, j = accountsLength; i < j; i++)
                {
                    rs.Add(key.Replace("code", accounts[i]), "0");
                }
            }
            else
            {
                //数据库中存在数据，则根据数据库中结果构建公式key,value
                foreach (System.Data.DataRow dr in tab.DataTable.Rows)
                {
                    string strValue = dr[0].ToString();
                    string strTemp = key;
                    // An empty value cell is stored as "0" rather than an empty string.
                    if (dr[1].ToString().Length == 0)
                    {
                        rs.Add(strTemp.Replace("code", strValue), "0");
                    }
                    else
                    {
                        // 替换后记录下公式以及对应结果
                        rs.Add(strTemp.Replace("code", strValue), dr[1].ToString());
                    }
                }
            }

            /// 如果检索出来科目个数小于
            if (rs.Count != accountsLength)
            {
                //在结果集里查找该科目,如果没有找到则加入一条新纪录,值为0
                for (int i = 0; i < accountsLength; i++)
                {
                    if (!rs.ContainsKey(key.Replace("code", accounts[i])))
                    {
                        // 如果账套中没有该科目，则需找公式的key中相同科目并替换为0
                        rs.Add(key.Replace("code", accounts[i]), "0");
                    }
                }
            }

            return rs;
        }

        /// <summary>
        /// 检查当前科目是否在公式结果中,在：true;不在：false
        /// </summary>
        /// <param name="nowAcount">当前科目</param>
        /// <param name="rs">公式结果集</param>
        /// <returns></returns>
        public static bool CheckAccountIsInResult(string nowAcount, Dictionary<string, string> rs)
        {
            // Matches by substring, so any key that merely contains the code counts as present.
            foreach (KeyValuePair<string, string> de in rs)
            {
                /// 如果查询出来公式key中包括科目code
                if (de.Key.IndexOf(nowAcount) != -1)
                    return true;
            }
            return false;
        }
    }
}
