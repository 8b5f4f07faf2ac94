/*
 * Decides whether a formula name qualifies for account merging. The name is normalised through
 * EnumFormulaCodeList and then looked up in a fixed table in which every listed formula is of type
 * ACCOUNT.
 */
using System.Collections.Generic;
using Ufida.T.TUFO.BP.Common;
using Ufida.T.TUFO.BP.Formula;


namespace Ufida.T.TUFO.BP.Optimization
{
    /// <summary>
    /// 优化相关配置类
    /// </summary>
    public abstract class OptimizationConfig
    {
        /// <summary>
        /// 判断公式是否需要优化以及是否需要按着科目分类优化
        /// </summary>
        /// <param name="formulaName">公式名称，可以是中文和拼音</param>
        /// <returns></returns>
        public static FormulaConst.OptimizationType FormulaNeedOptimization(string formulaName)
        {
            FormulaConst.OptimizationType type = FormulaConst.OptimizationType.NO;
            string realFormulaName = EnumFormulaCodeList.GetRealFormulaName(formulaName);
            // Names GetRealFormulaName cannot resolve return NO without consulting the table.
            if (realFormulaName == string.Empty)
            {
                return type;
            }
            Dictionary<string, FormulaConst.OptimizationType> d = GetNeedOptimizationFormula();
            if (d.TryGetValue(realFormulaName, out type))
            {
                return type;
            }
            return type;
        }

        /// <summary>
        /// 需要合并的公式及优化类型集合
        /// 公式必须是存在的、可以执行的
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, FormulaConst.OptimizationType> GetNeedOptimizationFormula()
        {
            // The table is rebuilt on every call. Keys are compared exactly and case-sensitively
            // against the normalised name, and Add throws on a repeated key, so each name may
            // appear only once. ZJTXFS here sends TUFOFormulaZJTXFS through the merging path.
            Dictionary<string, FormulaConst.OptimizationType> rs = new Dictionary<string, FormulaConst.OptimizationType>();
            rs.Add("FJYFS", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("ZJTXFS", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("ZCJS", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("FZZJ", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("XJQC", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("XJQM", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("JE", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("SJE", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("QC", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("QM", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("SQC", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("SQM", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("FS", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("LFS", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("SFS", FormulaConst.OptimizationType.ACCOUNT);
            rs.Add("SLFS", FormulaConst.OptimizationType.ACCOUNT);
            return rs;
        }

    }
}
