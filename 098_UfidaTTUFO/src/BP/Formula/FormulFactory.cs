/*
 * Creates the formula object for a short formula code, passing the formula arguments and report
 * keyword data to its constructor. The codes are the EnumFormulaCodeList constants, and each code
 * that GetRealFormulaName recognizes has a case here, so a non-empty result from it always maps to
 * a class.
 */
namespace Ufida.T.TUFO.BP.Formula
{
    using System.Collections.Generic;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.FormReport.DTO;
    using Ufida.T.TUFO.Formula;
    using Ufida.T.TUFO.Interface;

    /// <summary>
    /// 公式对象创建工厂类。
    /// </summary>
    public class FormulFactory
    {
        /// <summary>
        /// 工厂类，通过公式名称，创建具体的公式类对象，
        /// 给出报表直接使用的函数列表。
        /// </summary>
        /// <param name="formulaname">公式对象</param>
        /// <param name="args">公式信息</param>
        /// <param name="keyWordsList">公式关键字</param>
        /// <returns>三面报表3.0的公式</returns>
        public static IForumula GetFotmulsObject(string formulaname, string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            // Upper-casing lets codes arrive in any case; a null name throws here.
            formulaname = formulaname.ToUpper();

            // A new object is built on every call; nothing is cached or shared between calls.
            switch (formulaname)
            {
                // Each case passes args and keyWordsList exactly as received, and neither is
                // checked for null here.
                case EnumFormulaCodeList.ZJTXFS:
                    return new TUFOFormulaZJTXFS(args, keyWordsList);
                case EnumFormulaCodeList.FJYFS:
                    return new TUFOFormulaFJYFS(args, keyWordsList);
                case EnumFormulaCodeList.ZCJS:
                    return new TUFOFormulaZCJS(args, keyWordsList);
                case EnumFormulaCodeList.FZZJ:
                    return new TUFOFormulaFZZJ(args, keyWordsList);
                case EnumFormulaCodeList.XJQC:
                    return new TUFOFormulaXJQC(args, keyWordsList);
                case EnumFormulaCodeList.XJQM:
                    return new TUFOFormulaXJQM(args, keyWordsList);
                case EnumFormulaCodeList.ZCCZ:
                    return new TUFOFormulaZCCZ(args, keyWordsList);
                case EnumFormulaCodeList.LXJLL:
                    return new TUFOFormulaLXJLL(args, keyWordsList);
                case EnumFormulaCodeList.XJLL:
                    return new TUFOFormulaXJLL(args, keyWordsList);
                case EnumFormulaCodeList.JE:
                    return new TUFOFormulaJE(args, keyWordsList);
                case EnumFormulaCodeList.SJE:
                    return new TUFOFormulaSJE(args, keyWordsList);
                case EnumFormulaCodeList.QC:
                    return new TUFOFormulaQC(args, keyWordsList);
                case EnumFormulaCodeList.QM:
                    return new TUFOFormulaQM(args, keyWordsList);
                case EnumFormulaCodeList.SQC:
                    return new TUFOFormulaSQC(args, keyWordsList);
                case EnumFormulaCodeList.SQM:
                    return new TUFOFormulaSQM(args, keyWordsList);
                case EnumFormulaCodeList.FS:
                    return new TUFOFormulaFS(args, keyWordsList);
                case EnumFormulaCodeList.LFS:
                    return new TUFOFormulaLFS(args, keyWordsList);
                case EnumFormulaCodeList.DFS:
                    return new TUFOFormulaDFS(args, keyWordsList);
                case EnumFormulaCodeList.SFS:
                    return new TUFOFormulaSFS(args, keyWordsList);
                case EnumFormulaCodeList.SLFS:
                    return new TUFOFormulaSLFS(args, keyWordsList);
                case EnumFormulaCodeList.SDFS:
                    return new TUFOFormulaSDFS(args, keyWordsList);
                default:
                    // Unknown codes give null rather than an exception, so callers must check the
                    // result before using it; a new code needs a case here and in
                    // EnumFormulaCodeList.GetRealFormulaName.
                    return null;
            }
        }
    }
}
