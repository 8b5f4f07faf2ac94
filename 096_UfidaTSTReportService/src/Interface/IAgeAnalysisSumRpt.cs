/*
 * Declares interval operations keyed by an int flag: store or read a days list, name the entries
 * of a days list, and pick display columns from the ones given.
 */
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.ST.Report.Interface
{
    /// <summary>
    /// 库龄分析：账龄区间设置
    /// </summary>
    public interface IAgeAnalysisSumRpt
    {
        void UpdateInterval(ArrayList daysList, int isArFlag);
        ArrayList GetInterval(int isArFlag);
        ArrayList GetIntervalName(ArrayList daysList);
        IList<ReportTableColumnInfo> GetDisplayCols(IList<ReportTableColumnInfo> cols, int isArFlag);
    }
}
