/*
 * Base for the SA report pages with a simple search. After the inherited simple-search
 * registration, it queues a client script that defaults the isLaborCost filter to the "01" item of
 * the SearchLaborCostInventory enum. The script fills the filter only when it is still empty on
 * page load. It also offers a helper that reads and URL-decodes a query value. Subclasses that
 * override RegisterEventAndHandleSimpleSearch without calling this version lose that default.
 */
using Ufida.T.BAP.Web.Report;
using System.Web.UI.WebControls;
using Ufida.T.DI.OperationLog;
using Ufida.T.DI.LANVAVIA;
using System;
using Ufida.T.DI.Log;
using System.Web.UI;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Interface;
using Ufida.T.BAP.Report.Interface;
using Ufida.T.BAP.Report;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.ST.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.SA.DTO;
using Ufida.T.SA.Interface;
using Ufida.T.ST.Interface;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.WebControls;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web;
using Ufida.T.DI.LANVAVIA.Import;
using Ufida.T.BAP.Web.Base;
using Ufida.T.DI.LANVAVIA.Import.Web;

using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Log;
using SLIMPLOG = Ufida.T.EAP.Log.LOG;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.QueryExt.Constants;
using Ufida.T.EAP.Util;
using Ufida.T.SA.Report.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.Share.Constants;
using Ufida.T.GA.LANVAVIA;
using Ufida.T.BAP.Web.Controls;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.Voucher.WebComponent.Remote;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.QueryExt.Bussiness;
using Ufida.T.EAP.DataBase;
using Ufida.T.BAP.Base.Util;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Helper;

using Ufida.T.EAP.Base.Constants;
using Ufida.T.EAP.Voucher.WebComponent.Util;
using Ufida.T.BAP.Web.Util;
using System.Web;
using Ufida.T.EAP.QueryExt.Web;
using Ufida.T.EAP.Report.Factory;
using Ufida.T.EAP.Report.Bussiness;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SM.Privilege.Interface;
using Ufida.T.Excel;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SAReportWithSimpleSearchBase : ReportWithSimpleSearch
    {

        /// <summary>
        /// 覆盖父类，添加调用的方法
        /// </summary>
        protected override void RegisterEventAndHandleSimpleSearch()
        {
            base.RegisterEventAndHandleSimpleSearch();
            // Runs after the inherited registration; subclasses can override it or
            // SetSearchDefaultValue.
            SetIsLaborCostDefaultValue();
        }

        protected virtual void SetIsLaborCostDefaultValue()
        {
            IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            // The enum item's Name becomes the shown text and its Code the stored value.
            Ufida.T.EAP.Domains.EnumItem item = enumService.getEnumValue("SearchLaborCostInventory", "01");
            SetSearchDefaultValue("isLaborCost", item.Name, item.Code);
        }

        protected virtual void SetSearchDefaultValue(string fieldName, string text, string value)
        {
            // For "isLaborCost" the name is "SetisLaborCostSearchValue". It serves as both the
            // JavaScript function name and the script registration key.
            string methodNane = "Set" + fieldName + "SearchValue";
            // Placeholders {0} to {3} are the function name, filter field, text and value. The
            // script writes Value and Text only when the control's Text is empty, so a value
            // already present is kept.
            string scrpt = @"
window.attachEvent('onload', {0});

function {0}(){
    if(window['SimpleSearchControl1']){
        var simpleSearchFilterCtls = window['SimpleSearchControl1'].FilterControls;
        if(simpleSearchFilterCtls){
            var control=simpleSearchFilterCtls['{1}'];
            if(control && !control.BeginControl.prop('Text')){
                control.BeginControl.prop('Value', '{3}');
                control.BeginControl.prop('Text', '{2}');        
            }
        }
    }
}";

            // Uses Replace instead of string.Format, because the script's own braces would make
            // Format throw.
            scrpt = scrpt.Replace("{0}", methodNane).Replace("{1}", fieldName).Replace("{2}", text).Replace("{3}", value);

           // Keyed by page type and function name; ASP.NET ignores a second block registered under
           // the same key.
           this.UIPage.ClientScript.RegisterClientScriptBlock(this.GetType(), methodNane, scrpt, true);
        }

        /// <summary>
        /// A null or empty query value is returned as is; any other value is URL-decoded.
        /// </summary>
        protected string GetDecodeQueryString(UrlInfo url, string key)
        {
            string oStr = url.QueryString[key];

            if (!string.IsNullOrEmpty(oStr))
            {
                oStr = HttpUtility.UrlDecode(oStr);
            }

            return oStr;
        }

    }
    

}
