// Stand-in for the platform's report search modes (Ufida.T.BAP.Base.ReportSearchType); the parts name the drill-down modes in many ways, all listed here.
namespace Ufida.T.BAP.Base
{
    public enum ReportSearchType
    {
        None, QuickSearch, SearchPlan, MenuQuickSearch, MenuSearchPlan, AdvanceSearch, Senior, Simple, SavedSearch,
        AfterInit, Associate, AssociateDetail, AssociateDetailDynamicPaging, AssociateFirstView, AssociateOver, AssociateQuery,
        Bq, BusinessQuery, ComparePrice, Customer, Detail, DetailDrillDown, DetailReport, DetailTop, Drill, DrillDetail, Dtl,
        ForAssociateFill, ForAssociateShow, FromAssociate, FromLink, MainReport, MastSubsidiaryBook, Material, MutiLink,
        NewBq, NextLink, OneSelf, RelationQuery, Source, StartIFOLAPSearch, drill
    }
}
