/*
 * Holds the short formula codes as constants, each equal to its own upper-case name, and maps a
 * caller's code to the matching constant. FormulFactory switches over the same constants to create
 * formula objects, and FormulaUtil.IsNewFormula checks two of these names.
 */
namespace Ufida.T.TUFO.BP.Formula
{
    /// <summary>
    /// Nine codes are grouped in the new-formula region and twelve follow it; GetRealFormulaName
    /// and FormulFactory each have a case for all twenty-one.
    /// </summary>
    public static class EnumFormulaCodeList
    {
        #region 新增公式

        /// <summary>
        /// 资金调入调出
        /// </summary>
        public const string ZJTXFS = "ZJTXFS";

        /// <summary>
        /// 辅助余额
        /// </summary>
        public const string FJYFS = "FJYFS";

        /// <summary>
        /// 资产计算 
        /// </summary>
        public const string ZCJS = "ZCJS";

        /// <summary>
        /// 负债类计算
        /// </summary>
        public const string FZZJ = "FZZJ";

        /// <summary>
        /// 现金期初
        /// </summary>
        public const string XJQC = "XJQC";

        /// <summary>
        /// 现金期末
        /// </summary>
        public const string XJQM = "XJQM";

        /// <summary>
        /// 资产重置
        /// </summary>
        public const string ZCCZ = "ZCCZ";

        /// <summary>
        /// 累计现金流量
        /// </summary>
        public const string LXJLL = "LXJLL";

        /// <summary>
        /// 现金流量
        /// </summary>
        public const string XJLL = "XJLL";

        #endregion

        /// <summary>
        /// 净额公式。
        /// </summary>
        public const string JE = "JE";

        /// <summary>
        /// 上一月净额公式。
        /// </summary>
        public const string SJE = "SJE";

        /// <summary>
        /// 发生额公式。
        /// </summary>
        public const string FS = "FS";

        /// <summary>
        /// 累计发生额公式。
        /// </summary>
        public const string LFS = "LFS";

        /// <summary>
        /// 借方。
        /// </summary>
        public const string DFS = "DFS";

        /// <summary>
        /// 上一月份发生额公式。
        /// </summary>
        public const string SFS = "SFS";

        /// <summary>
        /// 上月累计发生额。
        /// </summary>
        public const string SLFS = "SLFS";

        /// <summary>
        /// 上月借方。
        /// </summary>
        public const string SDFS = "SDFS";

        /// <summary>
        /// 期初额公式。
        /// </summary>
        public const string QC = "QC";

        /// <summary>
        /// 期末公式。
        /// </summary>
        public const string QM = "QM";

        /// <summary>
        /// 上期初额公式。
        /// </summary>
        public const string SQC = "SQC";

        /// <summary>
        /// 上期末公式。
        /// </summary>
        public const string SQM = "SQM";

        /// <summary>
        /// 通过公式简码返回公式全名
        /// </summary>
        /// <param name="formulaname">公式简码</param>
        /// <returns>全名</returns>
        public static string GetRealFormulaName(string formulaname)
        {
            // Upper-casing first makes the lookup ignore case; a null code throws here.
            formulaname = formulaname.ToUpper();

            // Because each constant's value matches its name, a known code comes back upper-cased:
            // "qm" and "Qm" both give "QM". Adding a code needs a constant, a case here and a case
            // in FormulFactory, or the two switches will disagree.
            switch (formulaname)
            {
                case FJYFS:
                    return EnumFormulaCodeList.FJYFS;
                case ZJTXFS:
                    return EnumFormulaCodeList.ZJTXFS;
                case ZCJS:
                    return EnumFormulaCodeList.ZCJS;
                case FZZJ:
                    return EnumFormulaCodeList.FZZJ;
                case XJQC:
                    return EnumFormulaCodeList.XJQC;
                case XJQM:
                    return EnumFormulaCodeList.XJQM;
                case ZCCZ:
                    return EnumFormulaCodeList.ZCCZ;
                case LXJLL:
                    return EnumFormulaCodeList.LXJLL;
                case XJLL:
                    return EnumFormulaCodeList.XJLL;
                // The twelve codes declared outside the new-formula region start here.
                case JE:
                    return EnumFormulaCodeList.JE;
                case SJE:
                    return EnumFormulaCodeList.SJE;
                case QC:
                    return EnumFormulaCodeList.QC;
                case QM:
                    return EnumFormulaCodeList.QM;
                case SQC:
                    return EnumFormulaCodeList.SQC;
                case SQM:
                    return EnumFormulaCodeList.SQM;
                case FS:
                    return EnumFormulaCodeList.FS;
                case LFS:
                    return EnumFormulaCodeList.LFS;
                case DFS:
                    return EnumFormulaCodeList.DFS;
                case SFS:
                    return EnumFormulaCodeList.SFS;
                case SLFS:
                    return EnumFormulaCodeList.SLFS;
                case SDFS:
                    return EnumFormulaCodeList.SDFS;
                default:
                    // A code with surrounding spaces, or any unknown name, returns the empty
                    // string rather than null.
                    return string.Empty;
            }
        }
    }
}
