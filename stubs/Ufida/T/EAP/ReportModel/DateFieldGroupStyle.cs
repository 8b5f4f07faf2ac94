// Stand-in for the platform's date grouping of a report column (Ufida.T.EAP.ReportModel.DateFieldGroupStyle).
namespace Ufida.T.EAP.ReportModel
{
    public enum DateFieldGroupStyle
    {
        NoGrouped, ByDay, ByWeek, ByMonth, ByQuarter, ByYear
    }
}
