// Stand-in for the platform's column sort kinds (SortType): how a report column sorts.
namespace Ufida.T.EAP.ReportModel
{
    public enum SortType
    {
        RPT_NOSORT = 0, RPT_ASC = 1, RPT_DESC = 2
    }
}
