// Stand-in for the platform's report kinds (Ufida.T.EAP.ReportModel.ReportType); the parts name the plain-list and grouped kinds in several ways, all listed here.
namespace Ufida.T.EAP.ReportModel
{
    public enum ReportType
    {
        Detail, List, ListReport, OrdinaryReport, OriginalReport, General, GroupReport, SummaryReport, HierarchicalReport,
        CrossTable, Collection, DetailTable, FilterTable, SelfDefine
    }
}
