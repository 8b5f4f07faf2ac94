/*
 * Drives an inventory receipt/dispatch detail report page filtered by warehouse and location.
 * InitPage turns off sort-by rebuilding. RegisterEventAndHandleSimpleSearch attaches handler names
 * to the warehouse and location filters and keeps the location filter read-only until a warehouse
 * value exists. The column hook gives every VoucherCode column anywhere in the column tree a
 * voucher link, and BeforeAssociate picks the drill-down target.
 */
using System;
using System.Web.UI;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.BAP.SDK;
using Ufida.T.LANVAVIA.Privilege;
using Ufida.T.BAP.Fields.Common;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.WebControls;
using Ufida.T.SM.Prediction.DTO;
using Ufida.T.BAP.Web.SearchSolution;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.EAP.Report.Control;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.ReportModel;
using IErrorInfo = Ufida.T.EAP.Global.Interface.UFIDA.U9.EAP.Base.ErrorInfo.IErrorInfo;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.DataStruct;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.LANVAVIA;
using Ufida.T.EAP.Base.LANVAVIA;
using Ufida.T.LANVAVIA.Util;

using Ufida.T.UA.CurrentStockQuery.Interface;
using Ufida.T.UA.CurrentStockQuery.DTO;
using Ufida.T.SM.DTO;
using Ufida.T.ST.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.ST.Interface;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.Util;
using Ufida.T.EAP.ServiceInterface;

namespace Ufida.T.ST.Report.LANVAVIA
{
    /// <summary>
    /// 库存收发存明细表
    /// </summary>
    internal class RDSPositionDetailRpt : ReportWithSimpleSearch, IBeforeAssociate
    {
        /// <summary>
        /// 初始化报表界面
        /// 不使用SCM的反射方法对sortby进行重构
        /// </summary>
        public override void InitPage()
        {
            base.InitPage();//初始化界面
            Context.ReportHelper.IsSort = false;//禁止反射方法对sortby重构
        }
        /// <summary>
        /// 注册事件房子华简单查询表现层[CtrlSimpleSearchItemByCode 是个继承EditControl的类型]
        /// </summary>
        protected override void RegisterEventAndHandleSimpleSearch()
        {
            //在UIP层做了事件处理
            MultiRefTextBox warehouseFilter = base.SearchManager.FindFilterControlByName<MultiRefTextBox>("Warehouse.ID");
            // Either lookup may return null, and each result is checked before use.
            MultiRefTextBox locationFilter = base.SearchManager.FindFilterControlByName<MultiRefTextBox>("InventoryLocation.ID");

            if (warehouseFilter != null)
            {
                warehouseFilter.OnRefClicked = "warehouseRefClicked";
                warehouseFilter.OnRefChanged = "warehouseRefChanged";
            }
            if (locationFilter != null)
            {
                locationFilter.OnRefClick = "inventoryLocationRefClick";
                // The location filter stays read-only unless the warehouse filter exists and
                // already holds a value. ReadOnly is worked out again on every call.
                if((warehouseFilter != null) && (warehouseFilter.Value != null))
                {
                    locationFilter.ReadOnly = false;
                }
                else
                {
                    locationFilter.ReadOnly = true;
                }
            }
        }
        /// <summary>
        /// 添加代理
        /// </summary>
        protected override void AddDelegateMethodToReportHelper()
        {
            Context.ReportHelper.Instance.onChangeColumnInfoBeforeModelBuilded += new ChangeColumnInfoBeforeModelBuilded(Instance_onChangeColumnInfoBeforeModelBuilded);
        }
        void Instance_onChangeColumnInfoBeforeModelBuilded(IList<ReportTableColumnInfo> tcis)
        {
            foreach (ReportTableColumnInfo clInfo in tcis)
            {
                if ("VoucherCode".Equals(clInfo.FieldName, StringComparison.CurrentCultureIgnoreCase))
                {
                    IsCheckLinkUrl = true;
                    clInfo.LinkUrlIifExpression= "Fields!VoucherTypeCode.Value=\"SYS0911\" or Fields!VoucherCode.Value=\"\"";//动态链接会验证url
                    clInfo.Linkurl = "=\"Edit.aspx?SourceType=FromReport&VoucherTypeCode=\" & System.Convert.ToString(Fields!VoucherTypeCode.Value)"+
        "&\"&ID=\" & System.Convert.ToString(Fields!IDRDRecord.Value)";
                }
                // Recursion into child columns means a VoucherCode column nested under a column
                // group is linked too.
                if (clInfo.Childs.Count > 0)
                {
                    Instance_onChangeColumnInfoBeforeModelBuilded(clInfo.Childs);
                }
            }
        }
        #region 钻取报表[联查]
        public string[] BeforeAssociate(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            //调用库存查询实现检查检查
            if ("AA6050".Equals(code))
            {
                // AA6050 passes the URL, code and title straight through. Every other code goes
                // through ST_ReportUrlHelper with the URL alone.
                string[] destination = new string[3];
                destination[0] = url.ToString();
                destination[1] = code;
                destination[2] = title;
                return destination;
            }
            return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
        }
        #endregion
    }
}
