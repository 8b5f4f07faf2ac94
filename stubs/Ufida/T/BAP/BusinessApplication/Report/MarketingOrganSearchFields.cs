// Stand-in for the platform's marketing-organ search keys (Ufida.T.BAP.BusinessApplication.Report.MarketingOrganSearchFields); the parts name the organ field three ways.
namespace Ufida.T.BAP.BusinessApplication.Report
{
    public enum MarketingOrganSearchFields
    {
        MarketingOrganFieldName, IdMarketingOrgan, MarketingOrganID, ContainChild, OnlySearchChild
    }
}
