/*
 * Serves the edit page for a report solution. RegisterClientEvent binds voucher controls and grid
 * columns to client-side handler names. The Ajax methods answer those handlers: choosing a report
 * template or a search plan returns lists of new rows for the page's grids, in a fixed order. The
 * two export methods share ExportReportDiffData, which builds a SQL script in a per-user file
 * across a series of calls: the first call must pass isFirst true, and each later call appends to
 * that file. The remaining Ajax methods hand lookups and deletions to report services.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AjaxPro;
using Ufida.T.BAP.Base.Util;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.HelperLibrary;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.IDE.Client.Common;
using Ufida.T.IDE.Interface;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// ReportSolution编辑页面的交互逻辑
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.ReportSolutionEdit")]
    public class ReportSolutionEditController : BaseInfoCardController<IReportSolutionService, ReportSolution>
    {
        /// <summary>
        /// 引入模型层面的客户端脚本
        /// </summary>
        protected override void ImportJsFile()
        {
            // UMP里默认会引入新增、编辑页面对应模型层面的Js文件，如果需自行处理，可以时重载此方法，但要自行调用 AddJsFile 增加对应Js文件
            // 注意，引入的文件应该是本页面共用的，而不是本人自己写的
            // 标准引入（无需特殊处理），新增、编辑页面默认会引入模型层面目录下的标准JS文件
            base.ImportJsFile();
            // 自行增加（每增加一个文件，调用一次）
            AddJsFile(ControllerConfigFolder + @"../Js/ReportSolutionEdit.js");
        }

        /// <summary>
        /// 设置前台页面绑定的DataSource
        /// </summary>
        /// <param name="dto"></param>
        public override void SetDTO(ReportSolution dto)
        {
            // Only delegates to the base card controller; page-specific binding would go after
            // this call.
            base.SetDTO(dto);
        }

        /// <summary>
        /// Empty override, so the base toolbar-state logic does not run for this page; the same
        /// holds for the two empty overrides below.
        /// </summary>
        protected override void SetToolbarState()
        {
        }

        /// <summary>
        /// 设置表头字段的状态
        /// </summary>
        protected override void SetVoucherControlState()
        {
        }

        /// <summary>
        /// 设置页面状态
        /// </summary>
        protected override void SetVoucherState()
        {
        }

        /// <summary>
        /// The base registration must run first so the standard card events stay in place. Each
        /// SetFieldValue then stores a JavaScript function name under a control's event key. Those
        /// names must exist in the client script loaded for the page, or the event will have no
        /// handler to call.
        /// </summary>
        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            //参照数据
            base.VoucherInfo.FindLabelControl("ReportTemplate").SetFieldValue("OnRefChanged", "OnRefReportChangedHandler");
            // searchPlanName gets three handlers: for a change, for a click and before its
            // drop-down opens.
            base.VoucherInfo.FindLabelControl("searchPlanName").SetFieldValue("OnRefChanged", "OnRefSearchPlanChangedHandler");
            base.VoucherInfo.FindLabelControl("searchPlanName").SetFieldValue("OnRefClick", "OnRefSearchPlanClickHandler");
            base.VoucherInfo.FindLabelControl("searchPlanName").SetFieldValue("beforeDropDown", "BeforeBodyDropDownHandler");
            //已承接信息
            ((VoucherColumn)base.VoucherInfo.FindTable("CarriedItemInfos").FindColumn("Name")).SetFieldValue("OnRefClick", "OnBodyRefCarriedAndFilterClick");
            //过滤字段
            ((VoucherColumn)base.VoucherInfo.FindTable("ReportFilterItemDTOs").FindColumn("FieldName")).SetFieldValue("OnRefClick", "OnBodyRefCarriedAndFilterClick");
            //报表参数
            ((VoucherColumn)base.VoucherInfo.FindTable("ReportPageSetDTOs").FindColumn("Name")).SetFieldValue("OnRefClick", "OnBodyRefReportPageSeClick");

            //已承接信息
            ((VoucherColumn)base.VoucherInfo.FindTable("CarriedItemInfos").FindColumn("Name")).SetFieldValue("beforeDropDown", "BeforeBodyDropDownHandler");
            //过滤字段
            ((VoucherColumn)base.VoucherInfo.FindTable("ReportFilterItemDTOs").FindColumn("Name")).SetFieldValue("beforeDropDown", "BeforeBodyDropDownHandler");


            //已承接信息
            ((VoucherColumn)base.VoucherInfo.FindTable("CarriedItemInfos").FindColumn("Name")).SetFieldValue("OnRefChanged", "OnBodyRefCarriedAndFilterChanged");
            //过滤字段
            ((VoucherColumn)base.VoucherInfo.FindTable("ReportFilterItemDTOs").FindColumn("FieldName")).SetFieldValue("OnRefChanged", "OnBodyRefCarriedAndFilterChanged");

            //交叉项
            ((VoucherColumn)base.VoucherInfo.FindTable("ReportMatrixItemDTOs").FindColumn("FieldName")).SetFieldValue("OnRefClick", "OnBodyRefReportMatrixClick");
            ((VoucherColumn)base.VoucherInfo.FindTable("ReportMatrixItemDTOs").FindColumn("FieldName")).SetFieldValue("beforeDropDown", "OnBodyRefReportMatrixClick");
        }
        /// <summary>
        /// 根据报表模型加载报表的数据集合
        /// </summary>
        /// <param name="ReportTemplateId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public IList RefReportTemplateChanged(String ReportTemplateId)
        {
            // Returns a three-element list whose order the caller relies on: [0] the table
            // columns, [1] the group items, [2] the cross items. For example, a template with 4
            // column fields and 2 bundle fields yields lists of 4, 2 and 2 rows.
            IReportService reportService = ServiceFactory.getService(typeof(IReportService)) as IReportService;
            IList reportFields = reportService.GetReportFields(ReportTemplateId);
            //已承接信息
            IList TableColDTOs = new List<ReportTableCol>();
            //分组字段
            IList GroupItemInfos = new List<GroupItemInfo>();
            //返回数组
            IList returnList = new List<Object>();
            //交叉项
            IList ReportMatrixItemDTOs = new List<ReportMatrixItemDTO>();

            //加载该模型的所有字段
            foreach (ReportField reportField in reportFields)
            {
                //判断是否以列表的形式展示
                if (reportField.IsColumn)
                {
                    // Each field flagged IsColumn becomes one table-column row. The field's
                    // AliasName goes into FieldName, and its SelectFieldName is kept separately.
                    ReportTableCol reportTableCol = new ReportTableCol();
                    //已承接信息
                    reportTableCol.Title = reportField.Title;
                    reportTableCol.SelectFieldName = reportField.SelectFieldName;
                    reportTableCol.FieldName = reportField.AliasName;
                    reportTableCol.Code = reportField.Code;
                    reportTableCol.Name = reportField.Name;
                    // DTOStatus.New marks the row as not yet saved, so the page treats it as an
                    // insert.
                    reportTableCol.Status = DTOStatus.New;
                    TableColDTOs.Add(reportTableCol);
                }
                //分组字段
                if (reportField.IsBundleField)
                {
                    // A field flagged IsBundleField produces one group row here and one cross row
                    // below. Every grouping and summing flag starts false, so the user must switch
                    // them on.
                    GroupItemInfo groupItemInfo = new GroupItemInfo();
                    groupItemInfo.GroupTitle = reportField.Title;
                    groupItemInfo.RowGroup = false;
                    groupItemInfo.ColumnGroup = false;
                    groupItemInfo.CanRowGroup = false;
                    groupItemInfo.CanColumnGroup = false;
                    groupItemInfo.IsGroup = false;
                    groupItemInfo.IsSum = false;
                    groupItemInfo.IsHorizontalLayout = false;
                    //选择字段名称
                    groupItemInfo.FieldName = reportField.SelectFieldName;
                    groupItemInfo.IsStaticGroup = reportField.StaticGroup;
                    //别名
                    groupItemInfo.ColumnName = reportField.AliasName;
                    groupItemInfo.DTOProp = reportField.Dtoprop;
                    groupItemInfo.RefDTOProp = reportField.Refdtoprop;
                    //新增的分组字段永远不固定
                    groupItemInfo.IsFixed = false;
                    groupItemInfo.Status = DTOStatus.New;
                    GroupItemInfos.Add(groupItemInfo);
                }

                //交叉项
                if (reportField.IsBundleField)
                {
                    // Every cross row gets ItemType 2, ShowIndex 1 and both display flags true, so
                    // all of them start visible and share the same index.
                    ReportMatrixItemDTO reportMatrixItemDTO = new ReportMatrixItemDTO();
                    reportMatrixItemDTO.SearchName = "";
                    reportMatrixItemDTO.IsSystem = false;
                    reportMatrixItemDTO.MustDisplay = true;
                    reportMatrixItemDTO.Display = true;
                    reportMatrixItemDTO.DisplayName = reportField.Title;
                    reportMatrixItemDTO.ShowIndex = 1;
                    reportMatrixItemDTO.FieldName = reportField.AliasName;
                    reportMatrixItemDTO.ItemType = 2;
                    ReportMatrixItemDTOs.Add(reportMatrixItemDTO);
                }


            }
            // The order of these three Add calls fixes the indexes the client reads.
            returnList.Add(TableColDTOs);
            returnList.Add(GroupItemInfos);
            returnList.Add(ReportMatrixItemDTOs);
            return returnList;
        }

        /// <summary>
        /// For each item of the search plan, builds one carried-column row (ItemType 0) and one
        /// filter row (ItemType 1). It returns [0] the carried rows and [1] the filter rows, so a
        /// plan with 3 items gives two lists of 3.
        /// </summary>
        [AjaxMethod]
        public IList RefSearchPlanInfoChanged(String SearchPlanInfoId, String ReportTemplateName)
        {
            ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            IList _tempList = searchService.GetSearchPlanItemList(SearchPlanInfoId);
            // The plan itself is loaded once, because its Name is copied into every filter row's
            // SearchName.
            SearchPlanInfo searchPlanInfo = searchService.GetSearchPlanInfoByID(SearchPlanInfoId);
            IList TableColDTOs = new List<CarriedItemInfo>();
            IList ReportFilterItemDTOs = new List<ReportFilterItemDTO>();
            IList returnDSs = new List<Object>();
            foreach (SearchPlanItem spi in _tempList)
            {
                CarriedItemInfo reportTableCol = new CarriedItemInfo();
                // Only an empty string skips the assignment; a null name passes the check and is
                // assigned as null.
                if (ReportTemplateName != "")
                {
                    reportTableCol.ReportName = ReportTemplateName;
                }
                // Both display flags start false, so the new rows are hidden until the user turns
                // them on.
                reportTableCol.ItemType = 0; //表示选择字段
                reportTableCol.Position = 0;
                reportTableCol.IsSystem = false;
                reportTableCol.MustDisplay = false;
                reportTableCol.Display = false;
                reportTableCol.DisplayName = spi.SearchItem.FieldTitle;
                reportTableCol.ColumnName = spi.SearchItem.ColumnName;
                reportTableCol.Status = DTOStatus.New;
                TableColDTOs.Add(reportTableCol);

                ReportFilterItemDTO rfid = new ReportFilterItemDTO();
                rfid.FieldName = spi.SearchItem.ColumnName;
                rfid.SearchName = searchPlanInfo.Name;
                rfid.ItemType = 1;  //表示选择过滤条件
                rfid.IsSystem = false;
                rfid.MustDisplay = false;
                rfid.Display = false;
                rfid.DisplayName = spi.SearchItem.FieldTitle;
                rfid.Status = DTOStatus.New;
                ReportFilterItemDTOs.Add(rfid);

            }
            returnDSs.Add(TableColDTOs);
            returnDSs.Add(ReportFilterItemDTOs);
            return returnDSs;
        }

        /// <summary>
        /// 导出报表已承接信息列子表改变的SQL脚本
        /// </summary>
        /// <param name="reportName">报表名称</param>
        /// <param name="preFeildName">上级列名称</param>
        /// <param name="grp">列信息</param>
        /// <param name="isFirst">是否第一条数据</param>
        /// <returns></returns>
        [AjaxMethod]
        public String ExportReportTableColDiffSql(String reportName, String preFeildName, ReportTableCol grp, bool isFirst)
        {
            // Type 0 selects the table-column branch and the file ExportReportTableColData.sql.
            return ExportReportDiffData(reportName, preFeildName, grp, isFirst, 0);
        }

        /// <summary>
        /// 导出报表分组信息列表改变的SQL脚本
        /// </summary>
        /// <param name="reportName">报表名称</param>
        /// <param name="preFeildName">上级列名称</param>
        /// <param name="grp">列信息</param>
        /// <param name="isFirst">是否第一条数据</param>
        /// <returns></returns>
        [AjaxMethod]
        public String ExportReportGroupDiffSql(String reportName, String preFeildName, GroupItemInfo grp, bool isFirst)
        {
            // Type 1 selects the group branch and the file ExportReportGroupData.sql.
            return ExportReportDiffData(reportName, preFeildName, grp, isFirst, 1);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL string literal; for
        /// example, a'b becomes 'a''b'. A null input returns null, which String.Format writes as an
        /// empty string.
        /// </summary>
        private static String EscapeSqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Appends the delete, insert and repositioning SQL for one row to the user's script file
        /// and returns the bare file name, not its path. Callers export rows one at a time: the
        /// first with isFirst true resets the file, and later calls read it back and add to it.
        /// </summary>
        private String ExportReportDiffData(String reportName, String preFeildName, object obj, bool isFirst, int type)
        {
            StringBuilder stb = new StringBuilder();
            String tp = String.Empty;
            if (type == 0)
                tp = "ExportReportTableColData.sql";
            else if (type == 1)
                tp = "ExportReportGroupData.sql";

            // The file sits in a folder named after the session user's ID, so parallel exports by
            // different users write separate files.
            String userId = SessionStateManager.GetSession<Ufida.T.EAP.DataStruct.Context.UserInfo>("userinfo").UserID;
            string respath = Server.MapPath("~/ListExportTemp/" + userId);
            String path = Path.Combine(respath, tp);
            // A first call creates the folder if needed and deletes any earlier script, so a new
            // export never mixes with an old one.
            if (isFirst)
            {
                if (!Directory.Exists(respath))
                    Directory.CreateDirectory(respath);
                if (System.IO.File.Exists(path))
                    System.IO.File.Delete(path);
            }
            else
            {
                // A later call needs the file from an earlier first call; if it is missing, the
                // StreamReader constructor throws FileNotFoundException. Reading and writing both
                // use GB2312, so text round-trips in the same encoding.
                TextReader reader = new StreamReader(path, Encoding.GetEncoding("GB2312"), false);
                stb.AppendLine(reader.ReadToEnd());
                reader.Close();
            }

            // Property names handed to GenerateSQLByDataTable with the table, for both the column
            // and the group export.
            IList<String> EAP_DTOPropertyList = new List<String>();
            EAP_DTOPropertyList.Add("ts");
            EAP_DTOPropertyList.Add("definelevel");
            EAP_DTOPropertyList.Add("fieldtype");
            EAP_DTOPropertyList.Add("userdefinejointable");
            EAP_DTOPropertyList.Add("idenum");
            EAP_DTOPropertyList.Add("innerts");
            EAP_DTOPropertyList.Add("freeitem0");
            EAP_DTOPropertyList.Add("freeitem0");
            EAP_DTOPropertyList.Add("freeitem1");
            EAP_DTOPropertyList.Add("freeitem2");
            EAP_DTOPropertyList.Add("freeitem3");
            EAP_DTOPropertyList.Add("freeitem4");
            EAP_DTOPropertyList.Add("freeitem5");
            EAP_DTOPropertyList.Add("freeitem6");
            EAP_DTOPropertyList.Add("freeitem7");
            EAP_DTOPropertyList.Add("freeitem8");
            EAP_DTOPropertyList.Add("freeitem9");
            EAP_DTOPropertyList.Add("_isstaticgroup");
            EAP_DTOPropertyList.Add("_grpfieldtype");
            EAP_DTOPropertyList.Add("_datefieldgrpstyle");
            EAP_DTOPropertyList.Add("groupsumdisplaypos");
            EAP_DTOPropertyList.Add("_datefieldgrpstyletext");
            UFTable dt = new UFTable();
            IReportSolutionService iContractService = ServiceFactory.getService<IReportSolutionService>();
            if (type == 0)
            {
                tp = "ExportReportTableColData.sql";
                ReportTableCol dto = (ReportTableCol)obj;
                // Deletes any existing row with the same ID before inserting the generated one, so
                // re-running the script does not duplicate the row. The "go" lines split the
                // script into T-SQL batches.
                stb.AppendLine(String.Format("delete eap_reporttablecol where id='{0}'", dto.ID.ToString()));
                dt.setDTOsWithType(new ArrayList() { dto });
                stb.AppendLine(GenerateSQLHelper.GenerateSQLByDataTable(EAP_DTOPropertyList, "eap_reporttablecol", dt.DataTable));
                stb.AppendLine("go");
                // Calls the positioning procedure with the report name, the preceding field, the
                // field, its bundle field and a display flag written as 1 or 0. Every text
                // argument goes through EscapeSqlText.
                stb.AppendLine(String.Format("T_BAP_Rpt_SetColumnLocation '{0}','{1}','{2}','{3}','{4}'", EscapeSqlText(reportName), EscapeSqlText(preFeildName), EscapeSqlText(dto.FieldName), EscapeSqlText(dto.BundleField), dto.Display ? 1 : 0));
                stb.AppendLine("go");
            }
            else if (type == 1)
            {
                tp = "ExportReportGroupData.sql";
                GroupItemInfo dto = (GroupItemInfo)obj;
                // Same delete-then-insert pattern for the group table, followed by the group
                // positioning procedure, which takes three arguments.
                stb.AppendLine(String.Format("delete EAP_SearchPlanItemGroupInfo_Ext where id='{0}'", dto.ID.ToString()));
                dt.setDTOsWithType(new ArrayList() { dto });
                stb.AppendLine(GenerateSQLHelper.GenerateSQLByDataTable(EAP_DTOPropertyList, "EAP_SearchPlanItemGroupInfo_Ext", dt.DataTable));
                stb.AppendLine("go");
                stb.AppendLine(String.Format("T_BAP_Rpt_SetGroupItemLocation '{0}','{1}','{2}'", EscapeSqlText(reportName), EscapeSqlText(preFeildName), EscapeSqlText(dto.FieldName)));
                stb.AppendLine("go");
            }
            // Overwrites the file (append is false). Because stb already holds the earlier
            // content, the net effect is that this row is appended.
            TextWriter writer = new StreamWriter(path, false, Encoding.GetEncoding("GB2312"));
            writer.Write(stb);
            writer.Close();
            return tp;

        }

        /// <summary>
        /// 批量删除已承接结果集，交叉项
        /// </summary>
        /// <param name="solutionId"></param>
        /// <param name="colIds"></param>
        [AjaxMethod]
        public void BatchDeleteTableCols(string solutionId, string[] colIds)
        {
            // Deletes the columns one ID at a time through the report service; an empty array
            // deletes nothing.
            var reportService = ServiceFactory.getService<IReportService>();
            foreach (string colId in colIds)
            {
                reportService.DeleteReportTableCol(colId);
            }
        }

        /// <summary>
        /// 获取模型的主实体
        /// </summary>
        /// <param name="solutionId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string GetReportMainEntity(string solutionId)
        {
            // An empty or null solution ID returns "" without calling any service.
            if (string.IsNullOrEmpty(solutionId))
                return "";
            var reportService = ServiceFactory.getService<IReportService>();
            var rpSol = reportService.GetReportSolution(solutionId);
            // The main entity is looked up by the solution's Name, not its ID. If no entity is
            // found, the method returns "" instead of null.
            var mainReportEntity = reportService.GetReportMainEntity(rpSol.Name);
            return mainReportEntity == null ? "" : mainReportEntity.DTOName;
        }

        /// <summary>
        /// Thin pass-through to the template service; the same method exists on the table-column
        /// edit controller.
        /// </summary>
        [AjaxMethod]
        public IList<ReportTableCol> GenerateTableColByDTOProperty(string propertyId, int showIndex, string selectFieldName, string solutionId, string reportName)
        {
            IReportTemplateService rService = ServiceFactory.getService<IReportTemplateService>();
            return rService.GenerateTableColByDTOProperty(propertyId, showIndex, selectFieldName, solutionId, reportName);
        }
    }
}
