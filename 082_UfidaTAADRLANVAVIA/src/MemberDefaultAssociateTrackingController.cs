/*
 * Supplies a tracking grid of members linked to a source voucher, plus a lookup that resolves a
 * voucher code to its record. The grid query reads RelationPosition, SourceVoucherID and
 * SourceVoucherType from the query string. It passes these to the member service together with the
 * selected fields and an empty filter. Printing is disabled in the function bar. The AJAX lookup
 * searches six voucher tables by code and returns the ID, MId, label and SysId of the single
 * matching row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Voucher.VoucherAssociate;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataAccess;
using AjaxPro;
using System.Web.UI;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.AA.DR.LANVAVIA
{
    [ClientObject("Ufida.T.AA.DR.Client.MemberDefaultAssociateTrackingController")]
    public class MemberDefaultAssociateTrackingController : VoucherAssociateControllerBase
    {
        protected override UFTable GetGridData()
        {
            IMember service = ServiceFactory.getService(typeof(IMember)) as IMember;
            // int.Parse throws if RelationPosition is missing or not a number, and this happens
            // before the SourceVoucherID check below.
            int relationPosition = int.Parse(Request.QueryString["RelationPosition"]);
            string sourceVoucherID = Request.QueryString["SourceVoucherID"];
            string sourceVoucherType = Request.QueryString["SourceVoucherType"];
            // Only the ID is required. SourceVoucherType may be null or empty and is passed on as
            // it is.
            if (string.IsNullOrEmpty(sourceVoucherID))
                throw new Exception("来源单据类型ID为空");

            string whereOql = "";//首次全部加载

            // The base controller's SelectedFields decide which columns the service fetches for
            // the grid.
            string fields = this.SelectedFields;
            UFTable dataSource = service.FindByRelation(sourceVoucherID, sourceVoucherType, fields, whereOql, relationPosition);
            return dataSource;
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            base.AddJsFile(@"BaseInfo/DR/Js/AADRTracking.js");
            base.AddJsFile(@"BaseInfo/DR/Js/AADR-resx.js");
        }

        protected override void InitFunction()
        {
            base.InitFunction();
            //禁用打印
            base.UiFunction.SetFunction("Print", FunctionState.Disable);

        }


        [AjaxMethod()]
        public Dictionary<string, object> GetVoucherID(string voucherCode)
        {
            Dictionary<string, object> re = new Dictionary<string, object>();
            // Each branch of the union reads one voucher table under the same code condition and
            // tags its row with a fixed label, SysId and MId. One query therefore reports which
            // kind of voucher owns the code.
            string sql = @" select id,voucher,SysId,MId 
                                from (
                                select id as ID,'零售单' as voucher,'RE' as SysId,'RE10' as MId from RE_Retail
                                where code='{0}'
                                union all 
                                select id as ID,'销货单' as voucher,'SA' as SysId,'SA04' as MId from SA_SaleDelivery
                                where code='{0}'
                                union all 
                                select id as ID,'销售发票' as voucher,'SA' as SysId,'SA05' as MId from SA_SaleInvoice
                                where code='{0}'
                                union all 
                                select id as ID,'会员储值单' as voucher,'ME' as SysId,'ME26' as MId from ME_MemberStorage
                                where code='{0}'
                                union all 
                                select id as ID,'积分转储值单' as voucher,'ME' as SysId,'ME28' as MId from ME_IntegralForStorage
                                where code='{0}'
                                union all
                                select id as ID,'积分兑换礼品' as voucher,'ME' as SysId,'ME25' as MId from ME_IntegralForGift
                                where code='{0}'
                                ) temp
                                 ";
            // Every {0} is replaced with the code, with each single quote doubled so the text
            // stays inside the quoted literal. For example, A'1 becomes A''1, and a null code
            // becomes an empty string.
            sql = sql.Replace("{0}", (voucherCode ?? "").Replace("'", "''"));
            IMember service = ServiceFactory.getService(typeof(IMember)) as IMember;
            UFDataTable dt = service.search(sql);
            // No match and more than one match both return null. For example, if the same code
            // exists in both the retail and the delivery table, the result is null, so a row comes
            // back only when exactly one voucher is found.
            if (dt.Count == 0 || dt.Count > 1)
                return null;
            UFDataRow row = dt[0];
            // The returned values are strings keyed ID, MId, voucher and SysId. A row with no
            // columns also gives null.
            if (row.Count > 0)
            {
                re.Add("ID", row["ID"].ToString());
                re.Add("MId", row["MId"].ToString());
                re.Add("voucher", row["voucher"].ToString());
                re.Add("SysId", row["SysId"].ToString());
                return re;
            }
            else
            {
                return null;
            }


        }
    }
}
