// Stand-in for the platform's report kinds (Ufida.T.EAP.ReportModel.ReportType). The parts name the plain-list kind and the
// grouped kind in several ways (a list report is also a detail, ordinary or original report; a grouped one a summary,
// hierarchical, collection or cross table): those names are one value each.
namespace Ufida.T.EAP.ReportModel
{
    public enum ReportType
    {
        Detail, List = Detail, ListReport = Detail, OrdinaryReport = Detail, OriginalReport = Detail, DetailTable = Detail,
        GroupReport, SummaryReport = GroupReport, HierarchicalReport = GroupReport, Collection = GroupReport, CrossTable = GroupReport,
        General, FilterTable, SelfDefine
    }
}
