/*
 * Runs the advanced search page of the sales order trace report. It loads the
 * marketing-organisation script, sets the Cancel button's behaviour, and locks or wires the
 * organisation filter controls according to the current user's organisation. The Search action is
 * handled here: it saves the search and emits a script that hides the dialog and reloads the
 * parent report page in advanced mode with FinishSearch=true. Every other action goes to the base
 * controller.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.BAP.Web.Voucher.VoucherSearch;
using Ufida.T.BAP.Web.Base.Action;
using Ufida.T.BAP.API;
using Ufida.T.EAP.Query.DTO;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.SearchControl;
using Ufida.T.BAP.Web.Base.workbench;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Base.Component;
using System.ComponentModel;
using CreateListControlSetting = Ufida.T.EAP.Query.DTO.CreateListControlSetting;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Query.Model;

using Ufida.T.EAP.QueryExt.Model;
using Ufida.T.EAP.SearchPlan;
using Ufida.T.BAP.Web.Report;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Web.Base.LANVAVIA;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.BAP.Web.Base.Model;
using Ufida.T.BAP.Web.Base.Event;
using Ufida.T.BAP.Query.DTO;
using Ufida.T.BAP.Query.Model;
using Ufida.T.BAP.Query.Interface;
using Ufida.T.BAP.Model;
using Ufida.T.BAP.API.Base.Utility;
using Ufida.T.BAP.AppInstance;
using Ufida.T.BAP.BA.DTO;
using Ufida.T.BAP.EAP.DTO.Static;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web.Voucher.VoucherSearch;
using Ufida.T.CodingRules.Control;
using Ufida.T.CodingRules.Kernal.BP.BUtility;
using Ufida.T.DI.LANVAVIA;
using Ufida.T.DI.LANVAVIA.Config;
using Ufida.T.EAP.CardReportMode;
using Ufida.T.EAP.CardReportMode.Interface;
using Ufida.T.EAP.CardReportMode.Model;
using Ufida.T.EAP.CardReportMode.LANVAVIA;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DomainService.Interface;
using Ufida.T.EAP.Report;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.LANVAVIA;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.WebComponent;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.WebExtender;
using Ufida.T.IA.LANVAVIA;
using Ufida.T.SA.DTO;
using Ufida.T.SA.Report.DTO;
using Ufida.T.SA.Report.Interface;
using Ufida.T.SA.Report.Table;
using Ufida.T.SA.Report.LANVAVIA;
using Ufida.T.SA.SAReport;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Util;
using Ufida.T.UAPContainer;
using Ufida.T.SM.AccountInfo.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.DistrConfigService.Interface;
using Ufida.T.AA.DTO;

using Ufida.T.EAP.WebComponent;


namespace Ufida.T.SA.Report.LANVAVIA
{
    //产品的SaleOrderTraceToolSearch类
    class SaleOrderTraceToolSearchController : VoucherSearchController
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            //引用相关JS文件，销售订单的参照过滤
            AddJsFile("SA/Js/ReportSearchJs/MarketOrganSearcher.js");
        }

        protected override void InitControl()
        {
            base.InitControl();
            //设置业务组织的参照过滤
            this.SetMarketingOrganCtl();
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // This is a substring match on the raw URL. When the URL contains 'a=1', Cancel closes
            // the tab through parent.top.onclosetab. Otherwise it hides the parent's active
            // TWindow, or, with no TWindow, closes the window with returnValue 'refresh'.
            if (this.RawUrl.Contains("a=1"))
            {
                this.CancelButton.OnClientClick = "(function(){if(parent){parent.top.onclosetab();}})();";
            }
            else
            {
                this.CancelButton.OnClientClick = @"(function(){if(parent && parent.TWindow){
                 parent.TWindow.GetActiveWindow().Hide();}else {returnValue='refresh';window.close();} return false;})();";
            }

        }


        /// <summary>
        /// Only the 'Search' action is intercepted; any other action name is passed to the base
        /// controller.
        /// </summary>
        protected override void ExecuteAction(ActionContext ctx)
        {
            if (this.Action == "Search")
            {
                Search();
            }
            else
            {
                base.ExecuteAction(ctx);
            }
        }

        protected override void Search()
        {
            // Example: parent URL 'Rpt.aspx?x=1&SearchStyle=Simple' becomes
            // 'Rpt.aspx?x=1&SearchStyle=Advanced&FinishSearch=true'. A URL without '?' gets
            // '?FinishSearch=true', and one already carrying FinishSearch=true gets no second
            // copy. Outside a TWindow the window closes with returnValue 'refresh'.
            string reloadScript = @"
                (function(){
                if(parent && parent.TWindow){
                    parent.TWindow.GetActiveWindow().Hide();
                    var url = parent.location.href;
                    if(/&SearchStyle=Simple/i.test(url))
                    {
                        url = url.replace('&SearchStyle=Simple', '&SearchStyle=Advanced');
                    }
                    var iswh = url.indexOf('?');
                    if(!/FinishSearch=true/i.test(url)){
                        if(iswh>0) 
                            url += '&FinishSearch=true';
                        else
                            url += '?FinishSearch=true';
                    }
                    parent.location.href = url;
                }
                else{
                    returnValue='refresh';
                    window.close();
                }})();
            ";


            // The reload script is queued before the search is saved; both happen within this same
            // request.
            this.JsRender.Add(reloadScript);
            this.SearchManager.SaveCommonSearch();

        }

        //设置订单跟踪表业务组织参照的管理
        protected void SetMarketingOrganCtl()
        {
            IUserService srv = (IUserService)ServiceFactory.getService(typeof(IUserService));
            UserDTO userdto = (UserDTO)srv.GetCurrentUser();
            ///根据当期用户获取业务组织
            MarketingOrganDTO MarektingOrganDTO = userdto.MarketingOrganDTO;
            //业务组织参照控件，以及是否只查下级、是否包含下级
            MultiRefTextBox saleOrderIdmarketingOrgan = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("SaleOrder.IdmarketingOrgan");
            CheckBox checkBoxMarketingOrgan = this.SearchManager.FindFilterControlByName<CheckBox>("OnlySearchChild");
            CheckBox containChildMarketingOrgan = this.SearchManager.FindFilterControlByName<CheckBox>("ContainChild");
            // A missing organisation counts as non-headquarters: the organisation reference
            // becomes read-only and both child-option checkboxes are disabled.
            if (!(MarektingOrganDTO != null && MarektingOrganDTO.IsHeaderQuaters))//如果当前业务组织不是总部，锁定
            {
                //业务组织控件只读
                if (saleOrderIdmarketingOrgan != null)
                {
                    saleOrderIdmarketingOrgan.ReadOnly = true;
                }
                if (checkBoxMarketingOrgan != null)
                {
                    checkBoxMarketingOrgan.Enabled = false;
                }
                if (containChildMarketingOrgan != null)
                {
                    containChildMarketingOrgan.Enabled = false;
                }
            }
            else//为业务组织参照联动做准备,如果用户是总部权限
            {
                // For headquarters users, changing or clicking the organisation reference and
                // clicking either checkbox call client functions by name, so those functions must
                // be defined in the page's scripts.
                if (saleOrderIdmarketingOrgan != null)
                {
                    saleOrderIdmarketingOrgan.OnRefChanged = "OnIdmarketOrganChange";
                    saleOrderIdmarketingOrgan.OnRefClicked = "OnIdmarketOrganChange";
                }
                if (checkBoxMarketingOrgan != null)
                {
                    checkBoxMarketingOrgan.Attributes.Add("onclick", "OnOnlySearchChildClick();");
                }
                if (containChildMarketingOrgan != null)
                {
                    containChildMarketingOrgan.Attributes.Add("onclick", "OnContainChildClick();");
                }
                // When the user's organisation ID differs from the fixed ID in this condition,
                // both child-option checkboxes are disabled, even for headquarters users.
                if (MarektingOrganDTO != null && MarektingOrganDTO.ID.ToString() != "" && MarektingOrganDTO.ID.ToString() != "4ad74463-e871-4dc1-beb0-6e6eaa0a6386")
                {//如果默认参照的是子业务组织，只看包含下级的无需处理
                    if (checkBoxMarketingOrgan != null)
                    {
                        checkBoxMarketingOrgan.Enabled = false;
                    }
                    if (containChildMarketingOrgan != null)
                    {
                        containChildMarketingOrgan.Enabled = false;
                    }
                }
            }

        }
    }
}
