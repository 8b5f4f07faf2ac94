/*
 * Evaluates report formulas and checks formula syntax. Invoke regroups the incoming formulas
 * through AccountOptimization and then evaluates each group with NewInvoke. NewInvoke gets a
 * formula object from FormulFactory and turns its result table into key/value pairs, either split
 * per account or as a single value through ChengeResult. A group that throws is recorded with
 * empty strings for its accounts, and the rest of the batch still runs. VerifyFormula parses a
 * formula string with the registered IReportFormulaEngine and asks each parsed part to verify
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Data;



using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Log;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.FormReport.Interface;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Common.Util;
using Ufida.T.TUFO.BP.Formula;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.BP.Parameter;
using Ufida.T.TUFO.BP.Common;
using Ufida.T.TUFO.BP.Cache;
using Ufida.T.EAP.Data;
using Ufida.T.TUFO.BP.Optimization;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.TUFO.BP.Optimization.BP;
namespace Ufida.T.TUFO.BP
{
    public class ReportFormulaBP
    {
        public Dictionary<string, string> Invoke(Dictionary<string, string[]> formulaDict, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            // Only this regrouped dictionary is iterated; formulaDict itself is not read again in
            // this method.
            Dictionary<string, string[]> formulaList = AccountOptimization.ChangeFormulaListToAccountCollection(formulaDict);
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string strKey = null;
            string[] strValue = null;
            foreach (KeyValuePair<string, string[]> de in formulaList)
            {
                strKey = de.Key;
                strValue = de.Value;
                // The first argument holds the account list, comma separated. It is read before
                // the try so the catch can still split it.
                string strAccount = strValue[0];
                try
                {
                    Dictionary<string, string> rs = NewInvoke(de, keyWordsList);
                    if (rs != null && rs.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> resut in rs)
                        {
                            // Results from every group merge into one dictionary. Dictionary.Add
                            // throws on a duplicate key, and that exception lands in the catch
                            // below.
                            dic.Add(resut.Key, resut.Value);
                        }
                    }
                }
                catch
                {
                    // On failure each account gets its own empty result. Its key is the group key
                    // with "code" replaced by that account, so accounts "1001,1002" yield two
                    // keys, one with 1001 and one with 1002.
                    string[] accounts = strAccount.Split(',');
                    for (int i = 0; i < accounts.Length; i++)
                    {
                        string key = strKey.Replace("code", accounts[i]);
                        dic.Add(key, string.Empty);
                    }
                }
            }

            return dic;
        }

        /// <summary>
        /// 客户端的计算引擎
        /// 如果是优化过的公式，则要转换为键值对。比如 PJYE 科目为1001,1002 生成2个公式
        /// 1001.QC() = 100
        /// 1002.QC() = 200
        /// 如果没有优化过的，则按单个公式转换结果
        /// </summary>
        /// <param name="formulaPair"></param>
        /// <returns></returns>
        public static Dictionary<string, string> NewInvoke(KeyValuePair<string, string[]> formulaPair, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            Dictionary<string, string> resultList = new Dictionary<string, string>();
            string[] strValue = formulaPair.Value;
            string strKey = formulaPair.Key;
            // The function name sits second from the end of the argument array, so the array needs
            // at least two elements.
            int endIndex = strValue.Length - 2;
            // 函数
            string opt = strValue[endIndex];
            // 科目
            string strAccount = strValue[0];
            // 获取对应的类
            IForumula uFotmls = FormulFactory.GetFotmulsObject(opt, strValue, keyWordsList);
            string strFormulaName = FormulaUtil.GetFormulName(strValue);
            // For formula names configured for account optimization, one result table covers
            // several accounts and is split into one key per account. Any other formula yields a
            // single key.
            if (OptimizationConfig.FormulaNeedOptimization(strFormulaName) == FormulaConst.OptimizationType.ACCOUNT)
            {
                resultList = AccountOptimization.ChangRsultToFormulaValue(strKey, uFotmls.Result(), strAccount);
            }
            else
            {
                resultList = ChengeResult(strKey, uFotmls.Result());
            }

            return resultList;
        }

        /// <summary>
        /// 转换注册结果
        /// </summary>
        /// <param name="key">公式key</param>
        /// <param name="tab">表结果</param>
        /// <returns>结果key</returns>
        public static Dictionary<string, string> ChengeResult(string key, UFTable tab)
        {
            Dictionary<string, string> rs = new Dictionary<string, string>();
            // A null table or an empty one yields "0", so missing data reads as zero rather than
            // as an empty string.
            if (tab == null || tab.DataTable.Rows.Count == 0)
            {
                rs.Add(key, "0");
            }
            else
            {
                // Only the first cell of the first row is used; any other rows or columns are
                // ignored.
                rs.Add(key, tab.DataTable.Rows[0][0].ToString());
            }
            return rs;
        }

        /// <summary>
        /// 校验公式
        /// </summary>
        /// <param name="formulaStr">公式字符串</param>
        /// <returns></returns>
        public bool VerifyFormula(string formulaStr)
        {
            IReportFormulaEngine formulaEngine = ServiceFactory.getService(typeof(IReportFormulaEngine)) as IReportFormulaEngine;
            List<Dictionary<string, string[]>> formulaGroups = new List<Dictionary<string, string[]>>();
            // A plain integer string is accepted without being parsed.
            if (ParamerUtil.StrIsInt(formulaStr))
            {
                return true;
            }
            formulaGroups = formulaEngine.AnalyseFormula(formulaStr);
            string[] argv = null;
            string strFormulaName = string.Empty;
            foreach (Dictionary<string, string[]> formulaGroup in formulaGroups)
            {
                foreach (KeyValuePair<string, string[]> de in formulaGroup)
                {
                    argv = de.Value;
                    // Parts whose arguments contain an operator are skipped rather than verified.
                    if (CheckFormula(argv))
                    {
                        continue;
                    }
                    strFormulaName = FormulaUtil.GetFormulName(argv);
                    // Here the factory gets the name from FormulaUtil.GetFormulName and a null
                    // keyword list. NewInvoke passes the argument at the function position
                    // instead.
                    IForumula formula = FormulFactory.GetFotmulsObject(strFormulaName, argv, null);
                    if (!formula.FormulaVerify())
                    {
                        // The first part that fails ends the check. True comes back only if every
                        // part that was not skipped verifies.
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 检查公式参数中是否包含运算符
        /// </summary>
        /// <param name="value">公式参数</param>
        /// <returns></returns>
        private bool CheckFormula(string[] value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                // A match anywhere in any argument counts, so a negative number such as "-5" also
                // makes the method return true.
                if (value[i].IndexOf('+') != -1 || value[i].IndexOf('-') != -1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
