// Stand-in for the platform's search styles (Ufida.T.EAP.QueryExt.DTO.SearchStyle): which saved search plan a caller asks for.
namespace Ufida.T.EAP.QueryExt.DTO
{
    public enum SearchStyle
    {
        None, Advance, Advanced, advanced, All, Associate, Basic, BillList, CommonSearch, common, DirectSearch, Energy, Fast,
        FromMainUserArgu, GroupedEntity, Multi, Normal, OLAP, OnlyVisitSelf, Query, QuickSearch, Report, ReportTempalte,
        SearchCondition, SearchPlan, Simple, SingleTable, TabPageSearch, TextStyle, UserSearch
    }
}
