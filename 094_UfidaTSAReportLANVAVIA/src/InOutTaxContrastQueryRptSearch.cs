/*
 * Adds nothing to the inherited report search view; all behaviour comes from
 * TReportSearchViewBase.
 */
using Ufida.T.BAP.Web.Report;

namespace Ufida.T.SA.Report.LANVAVIA
{
    #region 自动生成的代码
    public class InOutTaxContrastQueryRptSearch : TReportSearchViewBase
    {
    }
    #endregion
}
