/*
 * Controls the search window of the price query. It sets what Cancel does in the browser and
 * answers the Search action with script that hides the window and reloads the parent page. The
 * parent URL is switched from a simple to an advanced search and marked FinishSearch=true, so the
 * list page shows data instead of opening the search window again. The common search is saved in
 * the same step.
 */
using System;
using System.Linq;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Action;
using Ufida.T.BAP.Web.Voucher.VoucherSearch;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SalePriceSearch : VoucherSearchController
    {
        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // When the URL contains "a=1", Cancel hides the parent's active TWindow, or without
            // one sets returnValue and closes the dialog. Otherwise Cancel asks the top window to
            // close the tab.
            if (RawUrl.Contains("a=1"))
            {
                CancelButton.OnClientClick = @"(function(){if(parent && parent.TWindow){
                    parent.TWindow.GetActiveWindow().Hide();}else {returnValue='refresh';window.close();} return false;})();";
            }
            else
            {
                CancelButton.OnClientClick = @"(function(){if(parent){parent.top.onclosetab();}})();";
            }
        }

        protected override void ExecuteAction(ActionContext ctx)
        {
            // The Search action is handled here only and never reaches the base handler; every
            // other action goes to the base.
            if (Action == "Search")
            {
                Search();
                return;
            }
            base.ExecuteAction(ctx);
        }


        protected override void Search()
        {
            // If the parent has no TWindow, the script instead sets returnValue to "refresh" and
            // closes the window.
            String retVal = @"
                (function(){
                if(parent && parent.TWindow){
                    parent.TWindow.GetActiveWindow().Hide();
                    var url = parent.location.href;
                    if(/&SearchStyle=Simple/i.test(url))
                    {
                        url = url.replace('&SearchStyle=Simple', '&SearchStyle=Advanced');
                    }
                    if(!/FinishSearch=true/i.test(url)){
                        url += '&FinishSearch=true';
                    }
                    parent.location.href = url;
                }
                else{
                    returnValue='refresh';
                    window.close();
                }})();
            ";
            JsRender.Add(retVal);
            SearchManager.SaveCommonSearch();
        }
    }
}
