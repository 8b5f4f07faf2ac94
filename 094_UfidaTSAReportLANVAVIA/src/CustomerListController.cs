/*
 * Runs a customer list page whose rows come from a customer business-centre service, not from the
 * inherited voucher query. CollectControls picks up two hidden fields, InitControl binds client
 * handler names to the search filters, and ImportJsFile adds the page scripts. FindPage asks the
 * service for a page only while the inherited searchStyle is not "Advanced". ExecuteAction sets
 * that value after every action, so later FindPage calls return null. InitSearchSql restores a
 * stored search string from session, but only for simple searches.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Web.Voucher;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.SA.DTO;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Voucher.VoucherList;
using Ufida.T.BAP.Web.Common.WebControl;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.ST.Interface;
using Ufida.T.BAP.Web.Workflow;
using Ufida.T.BAP.Web.Base.Action;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.Report;
using Ufida.T.EAP.Aop;
using Ufida.T.SA.Report.Interface;
using SmartGrid = Smart.Web.UI.WebControls.SmartGrid;
using Ufida.T.SA.Interface;

namespace Ufida.T.SA.Report.LANVAVIA
{
    [ClientObjectAttribute("Ufida.T.SA.Client.CustomerBusinessCentre")]
    public class CustomerListController : VoucherListController<IVoucherService<Ufida.T.EAP.Domains.DTO>, Ufida.T.EAP.Domains.DTO>
    {
        /// <summary>
        /// Filled by CollectControls only when the view has a control under this key that is a
        /// HiddenField; otherwise it stays null.
        /// </summary>
        public HiddenField selectId;
        public HiddenField selectRowId;

        /// <summary>
        /// Resolved once per controller instance by the field initializer; the as cast leaves it
        /// null if the factory returns some other type.
        /// </summary>
        private ICustomerBusinessCentreService businessCentreService = ServiceFactory.getService(typeof(ICustomerBusinessCentreService)) as ICustomerBusinessCentreService;

        protected override void CollectControls(Dictionary<string, Control> viewControls)
        {
            base.CollectControls(viewControls);
            if (viewControls.ContainsKey("selectId"))
            {
                this.selectId = viewControls["selectId"] as HiddenField;
            }
            if (viewControls.ContainsKey("selectRowId"))
            {
                this.selectRowId = viewControls["selectRowId"] as HiddenField;
            }
        }

        protected override void InitControl()
        {
            base.InitControl();

            //天数
            TextComboBox tcb = SearchManager.FindFilterControlByName<TextComboBox>("Numberdays");
            // Every FindFilterControlByName result is used without a null check, so each filter
            // named in this method must exist in the page's search plan with the control type
            // requested.
            tcb.OnValueChange = "ChangeNumberdays";

            //业务
            RefComboBox BusiTypeRef = SearchManager.FindFilterControlByName<RefComboBox>("BusiType.Code");
            BusiTypeRef.OnRefChanged = "ChangeBusiType";
            
            MultiRefTextBox invtRef = SearchManager.FindFilterControlByName<MultiRefTextBox>("Inventory.ID");
            // The inventory reference binds one handler name to both the change and the click
            // event, so either user action runs the same client routine.
            invtRef.OnRefChanged = "ChangeInvertoryBE";
            invtRef.OnRefClicked = "ChangeInvertoryBE";

            MultiRefTextBox perRef = SearchManager.FindFilterControlByName<MultiRefTextBox>("Person.ID");
            // The person reference follows the same pattern as the inventory reference above, with
            // its own handler name.
            perRef.OnRefChanged = "ChangePersonBE";
            perRef.OnRefClicked = "ChangePersonBE";

            //是否
            RefComboBox Cond = SearchManager.FindFilterControlByName<RefComboBox>("Condition");
            Cond.OnRefChanged = "ChangeCondition";

            //金额
            NumTextBox Amount = SearchManager.FindFilterControlByName<NumTextBox>("Amount");
            Amount.OnValueChange = "ChangeAmount";
            // The amount box has two separate handler names: one for value changes and one that
            // runs before its drop-down opens.
            Amount.BeforeDropDown = "ChangeAmountStyle";
        }


        protected override void InitSearchSql()
        {
            // This local shadows the inherited searchStyle used by FindPage; here only the query
            // string decides whether the stored search is restored.
            string searchStyle = GetQueryString("SearchStyle");
            if (searchStyle == "Simple")
            {
                // The key joins "list_", BusinessCode and the user id, so each user keeps a
                // separate stored search per business code; if the entry is missing, SearchSql is
                // left as it was.
                object obj = Session["list_" + BusinessCode + UserInfo.UserID];
                if (obj != null)
                {
                    SearchSql = obj.ToString();
                }
            }
        }

        protected override void ExecuteAction(ActionContext ctx)
        {
            base.ExecuteAction(ctx);
            // Set after the base action has run, so any action moves the following FindPage calls
            // into the branch that returns null.
            searchStyle = "Advanced";
        }

        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            UFTable table = null;        
            if (searchStyle != "Advanced")
            {
                // Ignores selectedFields and whereOql. The service gets the page index, page size
                // and current searchStyle, and fills TotalCount and TotalPage through out
                // parameters.
                table = this.businessCentreService.FindPage(out this.TotalCount, out this.TotalPage, PageIndex, PageSize, this.searchStyle);
                if (table == null)
                {
                    // A null from the service is replaced by an empty UFTable, so the non-advanced
                    // branch never returns null.
                    table = new UFTable();
                }
            }
            else
            {
                table = null;
            }
            return table;
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("SA/Js/SA-resx.js");
            AddJsFile("UA/JS/SCM-resx.js");
            AddJsFile("SA/CharacterCentre/js/CustomerBusinessCentre.js");
        }
    }
}
