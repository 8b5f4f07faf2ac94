/*
 * Maintains report solutions and removes a report's metadata together with everything linked to
 * its menu code. Create and Update first run InitData, which fills the report title from the
 * linked template and stamps the solution's ID on its columns, filter items and carried items; the
 * base class then saves. The other methods are lookups: templates as a table, the public default
 * solution by name, a row by ID, and a full export list. DelReportMetaByMenuCode calls a series of
 * services in turn and reports the outcome as 0, 1 or 2.
 */
namespace Ufida.T.IDE.BP {
    using Ufida.T.BAP.Base;
    using Ufida.T.BAP.BusinessApplication.Entity;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.MetaInfo;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.EAP.Report.Interface;
    using Ufida.T.EAP.Privilege.Interface;
    using Ufida.T.IDE.BE;
    using Ufida.T.IDE.Interface;

    public class ReportSolutionBP : BusinessEntityBpBase<ReportSolutionBE, ReportSolution>, IReportSolutionService {
        private void InitData(ReportSolution dto) {
            ReportTemplateBP reportTemplateBp = new ReportTemplateBP();
            // When a template ID is present, the template title replaces any ReportTitle already
            // on the DTO; OriginalReportTitle is then set from whichever title remains.
            if (null != dto.Ideap_reporttemplate) {
                dto.ReportTitle = reportTemplateBp.FindById(dto.Ideap_reporttemplate).Title.ToString();
            }
            dto.OriginalReportTitle = dto.ReportTitle;
            // SearchName is reset from Name on every create and update.
            dto.SearchName = dto.Name;
            // Children are stamped with the parent ID in place, so the base save writes them under
            // this solution.
            foreach (ReportTableCol col in dto.TableCols) {
                col.Ideap_reportsolution = dto.ID;
            }
            foreach (ReportFilterItemDTO filterItemDto in dto.ReportFilterItemDTOs) {
                filterItemDto.Ideap_reportsolution = dto.ID;
            }
            foreach (CarriedItemInfo carriedItemInfo in dto.CarriedItemInfos) {
                carriedItemInfo.Ideap_reportsolution = dto.ID;
            }
        }
        public override void Create(ReportSolution dto) {
            InitData(dto);
            base.Create(dto);
        }
        public override void Update(ReportSolution dto) {
            InitData(dto);
            base.Update(dto);
        }

        public UFTable FindTableByParent(string selectedFields, string parentCode) {
            string whereClause = "";
            DBSession dbSession = DBSessionFactory.getDBSession();
            // Returns every report template ordered by name; selectedFields goes through
            // QuoteFieldList, so "ID,Title" becomes "[ID],[Title]".
            return dbSession.findTable(string.Format("select {0} from eap_reporttemplate order by [name]", string.IsNullOrEmpty(selectedFields) ? "*" : QuoteFieldList(selectedFields), whereClause));
        }

        private static string QuoteFieldList(string selectedFields) {
            System.Data.SqlClient.SqlCommandBuilder builder = new System.Data.SqlClient.SqlCommandBuilder();
            string[] fields = selectedFields.Split(',');
            for (int i = 0; i < fields.Length; i++) {
                string field = fields[i].Trim();
                fields[i] = field == "*" ? field : builder.QuoteIdentifier(field);
            }
            return string.Join(",", fields);
        }

        /// <summary>
        /// Passes an empty field list and an empty filter to the entity's FindList.
        /// </summary>
        public System.Collections.IList FindExportList() {
            return base.Be.FindList("", "");
        }

        /// <summary>
        /// 获取公共默认方案
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns></returns>
        public ReportSolution FindByNamePublicDefault(string name) {
            // Only the first match is returned, or null when no solution with that name is both
            // public and default; single quotes in the name are doubled before it goes into the
            // filter.
            System.Collections.IList solutionInfos = FindList("ID,name,ispublic,isdefault,ideap_search,SearchName,ReportTitle,ideap_reporttemplate", "name='" + EscapeQuotes(name) + "' and isPublic=1 and isDefault=1 ");
            ReportSolution info = null;
            if (solutionInfos.Count > 0) {
                info = (ReportSolution)solutionInfos[0];
            }
            return info;
        }


        /// <summary>
        /// 通过ID查询明细列表
        /// </summary>
        /// <param name="dto">待查询的实例</param>
        /// <param name="id">待查询的id</param>
        /// <returns>通过ID查询得到的明细列表</returns>
        public UFTable FindTableById(DTO dto,string id) {
            NewDTOPersister dtoPer = new NewDTOPersister();
            OqlCommand oql = new OqlCommand();
            // The ID is put into the OQL filter with its quotes doubled.
            oql.WhereOql = "id='" + EscapeQuotes(id) + "'";
            oql.StandardLevel = 0;
            return dtoPer.SearchTable(dto, oql);
        }

        /// <summary>
        /// 根据菜单编码删除报表元数据及相关报表结构
        /// </summary>
        /// <param name="menuCode">菜单编码</param>
        /// <returns></returns>
        public int DelReportMetaByMenuCode(string menuCode) {
            string metaId = string.Empty;
            string bustype = string.Empty;

            IReportService reportServer = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IReportService)) as IReportService;
            UFTable reportTempTable = reportServer.GetReportTemplate("name,id", "menucode='" + EscapeQuotes(menuCode) + "'");
            // Only the first template row with this menu code is used; a null or DBNull cell
            // leaves its string empty.
            if (reportTempTable != null && reportTempTable.DataTable != null && reportTempTable.DataTable.Rows.Count > 0) {
                object value=reportTempTable.DataTable.Rows[0][0];
                if (value != null&& value != System.DBNull.Value)
                {
                    metaId = value.ToString();
                }

                value = reportTempTable.DataTable.Rows[0][1];
                if (value != null && value != System.DBNull.Value)
                {
                    bustype = value.ToString();
                }
            }

            // Returns 0 when no template was found, before any deletion is attempted.
            if (string.IsNullOrEmpty(metaId)) { 
                return 0;
            }

            // Every deletion runs inside this block. Any exception ends the sequence at that step,
            // and the method returns 2 instead of throwing; a full run returns 1.
            try {
                //删除报表、报表方案所有数据
                reportServer.DeleteReportMeta(metaId);

                ReportSolution reportSolution = reportServer.GetDefaultReportSolution(bustype);

                //删除报表关联实体
                reportServer.DeleteReportRelationEntity(metaId);
              
                //删除按钮权限
                IFunctionAuthService functionAuthService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IFunctionAuthService)) as IFunctionAuthService;
                functionAuthService.Delete(menuCode);
             
                //删除功能设置的操作
                IBusOperationMainService busOperationMainService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBusOperationMainService)) as IBusOperationMainService;
                // Every operation whose Code equals the menu code is deleted, not only the first.
                System.Collections.IList busOperationlists = busOperationMainService.FindList("", "Code='" + EscapeQuotes(menuCode) + "'");
                foreach (BusOperationMainDTO item in busOperationlists) {
                    item.Status = DTOStatus.Deleted;
                    busOperationMainService.Delete(item);
                }

                //删除电子文档菜单项
                IIDEMenuService iDEMenuService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
                System.Collections.IList menuInfolists = iDEMenuService.FindList("", "Code='" + EscapeQuotes(menuCode) + "'");
                foreach (MenuInfoDTO item in menuInfolists) {
                    item.Status = DTOStatus.Deleted;
                    iDEMenuService.Delete(item);
                }

                //删除DTO自定义类型(在dc中新建报表的dto是DyanemicReport,而在门户上生成报表的dto是DynTempReport)
                IDTOObjService dtoObjService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
                // The DTO type name is built from the menu code, so menu code R01 gives
                // DynTempReportR01DTO; only the first match is deleted.
                string name = "DynTempReport" + menuCode + "DTO";
                System.Collections.IList dtoObjlists = dtoObjService.FindList("", "Name='" + EscapeQuotes(name) + "'");
                if(dtoObjlists!=null && dtoObjlists.Count>0){
                    DTOObjDTO dtoObjDTO = dtoObjlists[0] as DTOObjDTO;
                    dtoObjDTO.Status = DTOStatus.Deleted;
                    dtoObjService.Delete(dtoObjDTO);
                }
             
                return 1;
            } catch (System.Exception) {
                return 2;
            }

        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted literal, e.g. O'Neil becomes
        /// O''Neil; null passes through as null.
        /// </summary>
        private static string EscapeQuotes(string value) {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
