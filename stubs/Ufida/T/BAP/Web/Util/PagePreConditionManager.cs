// Stand-in for the platform's page precondition check (Ufida.T.BAP.Web.Util.PagePreConditionManager): the client script a
// page registers to run before a tab opens; no precondition is kept here, so the tab always opens.
namespace Ufida.T.BAP.Web.Util
{
    public class PagePreConditionManager
    {
        public const string OnbeforcreatetabTemplate = "function onBeforeCreateTab(){ return true; }";
    }
}
