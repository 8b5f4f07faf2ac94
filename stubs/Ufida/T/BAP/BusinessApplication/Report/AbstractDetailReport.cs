// Stand-in for the platform's list-report helpers (Ufida.T.BAP.BusinessApplication.Report.AbstractDetailReport).
namespace Ufida.T.BAP.BusinessApplication.Report
{
    public static class AbstractDetailReport
    {
        /// <summary>The select lines of the user-defined items of a voucher; the stand-in's account defines none.</summary>
        public static string SqlCategoryOfDefine(string voucherName, UserDefineSourceType sourceType, bool isUnion)
        {
            return Util.ReportSqlBuilder.SqlCategoryOfDefine(voucherName, sourceType, isUnion);
        }
    }
}
