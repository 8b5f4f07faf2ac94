/*
 * Edits a group item on a card page linked to a search plan and a report solution, and also
 * defines two serializable classes that describe a database table and its columns. When the
 * request carries searchPlanId, SetDTO resolves the plan, finds the report solution with the same
 * name and user, and stores that solution's ID on the DTO before the base handling runs.
 * InitStaticVoucherTemplate then limits the GroupItemInfoObj reference and its dropdown to rows of
 * that solution whose dataType is '0'. Ajax methods let client script fetch a table column, test
 * whether a field is a level-type built-in item, and delete a group. The state hooks have empty
 * bodies.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Query.DTO;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Util;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Web.View.ExtJs;
using AjaxPro;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.GroupItemInfoEdit")]
    public class GroupItemInfoEditController : BaseInfoCardController<IGroupItemService,GroupItemInfo>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(ControllerConfigFolder + "../Js/GroupItemInfoEdit.js");
        }
        public override void SetDTO(GroupItemInfo dto)
        {
            // Without an Ajax context, request data or a searchPlanId key, the DTO goes to the
            // base unchanged.
            if (this.AjaxActionContext != null && this.AjaxActionContext.RequestData != null && AjaxActionContext.RequestData.ContainsKey("searchPlanId"))
            {
                object o = this.AjaxActionContext.RequestData["searchPlanId"];
                if (o != null)
                {
                    dto.PlanID = o.ToString();
                    ISearchPlanInfoService planservice = ServiceFactory.getService(typeof(ISearchPlanInfoService)) as ISearchPlanInfoService;
                    SearchPlanInfoAA aa = planservice.FindById(dto.PlanID);
                    IReportSolutionService reportService = ServiceFactory.getService(typeof(IReportSolutionService)) as IReportSolutionService;
                    // The solution is matched by the plan's search name, with quotes doubled and a
                    // null name treated as empty. A plan without a user matches solutions whose
                    // idUser is null; otherwise idUser must equal the plan's user, e.g. name Sales
                    // with user 7 gives name='Sales' and idUser='7'.
                    string condition = string.Format("name='{0}'", (aa.SearchName ?? "").Replace("'", "''"));
                    if (aa.UserId == null || aa.UserId.ToString().Length == 0)
                        condition = string.Format("{0} and idUser is null ", condition);
                    else
                        condition = string.Format("{0} and idUser='{1}'", condition, aa.UserId.ToString().Replace("'", "''"));
                    // Only the first matching solution is used; with no match,
                    // Ideap_reportsolution keeps the value it already had.
                    IList list = reportService.FindList("*", condition);
                    if (list != null && list.Count > 0)
                        dto.Ideap_reportsolution = (list[0] as ReportSolution).ID;
                }
            }
            base.SetDTO(dto);
        }
        /// <summary>
        /// 设置工具栏的显示状态，该方法在InitVoucher()方法调用完后调用.
        /// </summary>
        protected override void SetToolbarState()
        {
        }
        /// <summary>
        /// 设置表体的显示状态，该方法在InitVoucher()方法之前调用.
        /// </summary>
        protected override void SetVoucherControlState()
        {
        }
        /// <summary>
        /// 设置表头的显示状态，该方法在InitVoucher()方法之前调用.
        /// </summary>
        protected override void SetVoucherState()
        {
        }
        /// <summary>
        /// 注册客户端事件，该方法在InitVoucher()方法调用完后调用.
        /// </summary>
        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // Attaches the client handler OnGrpFieldChangedHandler to the OnRefChanged event of
            // the GrpFieldTypeEnum label.
            this.VoucherInfo.FindLabelControl("GrpFieldTypeEnum").SetFieldValue("OnRefChanged", "OnGrpFieldChangedHandler");
        }
        /// <summary>
        /// 按报表方案过滤分组项的参照条件
        /// </summary>
        protected override void InitStaticVoucherTemplate()
        {
            base.InitStaticVoucherTemplate();

            LabelControlInfo groupListCq = VoucherInfo.FindLabelControl("GroupItemInfoObj");
            LabelControlInfo referReport = VoucherInfo.FindLabelControl("Ideap_reportsolution");
            // The solution ID is read from the reference label after the base template is built.
            // When it is null, the group-item reference keeps its default filter.
            object o = referReport.GetFieldValue("ideap_reportsolution");
            if (o!=null)
            {
                string solutionId = o.ToString().Replace("'", "''");
                // RefWhere and DropDownWhere get the same condition, so the popup and the dropdown
                // offer the same rows; quotes in the ID are doubled first.
                groupListCq.RefWhere = string.Format("Ideap_reportsolution = '{0}' and dataType = '0'", solutionId);
                groupListCq.DropDownWhere = string.Format("Ideap_reportsolution = '{0}' and dataType = '0' ",solutionId) ;
            }
        }

        /// <summary>
        /// Called from client script through AjaxPro; returns the report table column that the
        /// report service finds for the given id.
        /// </summary>
        [AjaxMethod]
        public ReportTableCol GetGroupItemInfoByID(string colId)
        {
            IReportService service = ServiceFactory.getService(typeof(IReportService)) as IReportService;
            return service.GetTableColById(colId);
        }
        /// <summary>
        /// 根据内建元数据项的名称来判断是否为级次型内建元数据项
        /// </summary>
        /// <param name="fieldName">内建元数据项的名称</param>
        /// <returns>true:是  false:不是</returns>
        [AjaxMethod()]
        public bool IsLevel(string fieldName)
        {
            IGetMaxLevelOfBaseInfo baseService = ServiceFactory.getService(typeof(IGetMaxLevelOfBaseInfo)) as IGetMaxLevelOfBaseInfo;
            string tableName = baseService.GetTableNameByFieldName(fieldName);
            // A field counts as level-type exactly when the service maps it to a table name; null
            // and empty both give false.
            return !string.IsNullOrEmpty(tableName);
        }

        // 删除数据
        [AjaxMethod]
        public void Delete(string groupId)
        {
            // Removal is handed to the group item service, using the id sent by the client.
            IGroupItemService service = ServiceFactory.getService(typeof(IGroupItemService)) as IGroupItemService;
            service.DeleteGroupInfo(groupId);
        }
    }

    /// <summary>
    /// 数据库表定义类
    /// </summary>
    [Serializable]
    public class DbTableInfo
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string TableName;

        /// <summary>
        /// 列集合
        /// </summary>
        public IList<DbTableColumnInfo> Columns;
    }
    /// <summary>
    /// 数据库表键定义类
    /// </summary>
    [Serializable]
    public class DbTableColumnInfo
    {
        /// <summary>
        /// 列名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 类型
        /// </summary>
        public string Type;

        /// <summary>
        /// 长度
        /// </summary>
        public int Length;

        /// <summary>
        /// 是否唯一
        /// </summary>
        public bool Uniquely;

        /// <summary>
        /// 不为空
        /// </summary>
        public bool NotNull;

        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValue;

        /// <summary>
        /// 获取列信息字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the name and the type appear in the text, so two columns that differ only in
            // length, flags or default print the same.
            return "字段名称:" + this.Name + "  类型:" + this.Type;
        }
    }
}
