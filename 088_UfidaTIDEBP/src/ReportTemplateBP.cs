namespace Ufida.T.IDE.BP
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Ufida.T.BAP.BusinessApplication.Entity;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.MetaInfo;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.IDE.BE;
    using Ufida.T.IDE.Interface;

    /// <summary>
    /// 报表模板服务: the report templates, kept by ReportTemplateBE, and the report metadata made from an entity or from an
    /// SQL query (template with its fields, the public default solution with its columns, the main related entity).
    /// </summary>
    public class ReportTemplateBP : BusinessEntityBpBase<ReportTemplateBE, ReportTemplate>, IReportTemplateService
    {
        /// <summary>Records the entity of the definition (eap_dto, eap_dtoproperty) from its table's columns.</summary>
        public void CreateDtoData(DTOInfo dto)
        {
            new DTOMetaDataHelper().GenreateDtoData(new DTOObjDTO { Name = dto.Name, Title = dto.Title ?? dto.Name, TableName = dto.TableName,
                ClassName = dto.ClassName, IDPackage = dto.IdPackage });
        }

        /// <summary>Records the entity "Dyn" + table + "DTO" of the table (unquoted, so kept in lower case by the database).</summary>
        public void CreateDtoData(string tableName)
        {
            CreateDtoData(new DTOInfo { Name = "Dyn" + tableName + "DTO", Title = tableName, TableName = tableName.ToLowerInvariant() });
        }

        /// <summary>Module, entity (without "DTO"), report type and "Rpt"; a number follows when a template has the name.</summary>
        public string GenerateReportName(int reportType, string dtoName, string moduleCode)
        {
            string entity = dtoName != null && dtoName.EndsWith("DTO", StringComparison.OrdinalIgnoreCase) ? dtoName.Substring(0, dtoName.Length - 3) : dtoName;
            string name = string.Format("{0}_{1}{2}Rpt", moduleCode, entity, reportType);
            string result = name;
            for (int i = 1; FindTotalCount(new ReportTemplate(), "name='" + result.Replace("'", "''") + "'") > 0; i++)
                result = name + i;
            return result;
        }

        /// <summary>The solution's column that shows the entity property (not saved: the solution card adds it).</summary>
        public IList<ReportTableCol> GenerateTableColByDTOProperty(string propertyId, int showIndex, string selectFieldName, string solutionId, string reportName)
        {
            DTOPropertyDTO property = ((IDTOPropertyService)ServiceFactory.getService(typeof(IDTOPropertyService))).FindById(propertyId);
            ReportTableCol col = NewColumn(property, showIndex, selectFieldName);
            col.Ideap_reportsolution = solutionId;
            return new List<ReportTableCol> { col };
        }

        public void DropTemplateTable(string tableName)
        {
            DBSessionFactory.getDBSession().executeNonQuery("drop table if exists [" + tableName + "]");
        }

        /// <summary>Creates the table with the columns (and none of the rows) of the query; false when the query does not run.</summary>
        public bool CreateTemplateWithSql(string strsql, string tableName)
        {
            try
            {
                DropTemplateTable(tableName);
                DBSessionFactory.getDBSession().executeNonQuery("select * into [" + tableName + "] from (" + strsql + ") t where 1=0");
                return true;
            }
            catch (Exception e)
            {
                Ufida.T.EAP.Logging.LogManager.GetLogger(typeof(ReportTemplateBP)).Error(e);
                return false;
            }
        }

        /// <summary>
        /// The report of the entity: the template (named by DynamicPropertys["ReportName"], titled as the menu, on the menu, with the
        /// report's SQL when it has one), a field and a column for each property that has a table field, the public default
        /// solution of the same name, and the entity as the report's main entity (its alias is the entity's name).
        /// </summary>
        public void GenerateReportDataByDTOName(GenerateReportDataByDTONameContext cxt)
        {
            int count = 0;
            DTOObjDTO entity = ((IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService))).FindFirst(ref count, new DTOObjDTO(), "name='" + (cxt.DtoName ?? "").Replace("'", "''") + "'", 3);
            if (entity == null)
                throw new Exception("不存在实体" + cxt.DtoName);
            string reportName = Value(cxt, "ReportName");
            var template = new ReportTemplate { Name = reportName, Title = cxt.ReportTitle, ReportType = (byte)cxt.ReportType, IdMenu = Value(cxt, "MenuId"),
                MenuCode = cxt.MenuCode, MainEntity = cxt.DtoName, ReportSql = Value(cxt, "ReportSql") };
            var solution = new ReportSolution { Name = reportName, ReportTitle = cxt.ReportTitle, SearchName = reportName };
            foreach (DTOPropertyDTO property in entity.DTOPropertyDTOs.Where(p => !string.IsNullOrEmpty(p.FieldName) && p.Type != "DTOCollection").OrderBy(p => p.SortNo))
            {
                string select = cxt.DtoName + "." + property.FieldName;
                template.BundleFields.Add(new ReportField { Name = property.Name, Title = property.Title, AliasName = property.Name, SelectFieldName = select,
                    IsColumn = true, Dtoprop = cxt.DtoName + "." + property.Name });
                solution.TableCols.Add(NewColumn(property, solution.TableCols.Count + 1, select));
            }
            Create(template);
            solution.Ideap_reporttemplate = template.ID;
            ((IReportSolutionService)ServiceFactory.getService(typeof(IReportSolutionService))).Create(solution);
            ((IReportRelationEntityService)ServiceFactory.getService(typeof(IReportRelationEntityService))).Create(new ReportRelationEntityDTO
            {
                Name = cxt.DtoName, ReportName = reportName, DTOName = cxt.DtoName, EntityName = cxt.DtoName, IsMainEntity = true, Ideap_reporttemplate = template.ID.ToString()
            });
        }

        /// <summary>The alias under which the report relates the entity, empty when it does not.</summary>
        public string GetEntityName(string reportName, string dtoName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("reportname", reportName);
            session.addParamenter("dtoname", dtoName);
            object name = session.findValue("select entityname from eap_reportrelationentity where reportname=@reportname and dtoname=@dtoname");
            return name == null || name == DBNull.Value ? "" : name.ToString();
        }

        public IList FindExportList()
        {
            return base.Be.FindList("", "");
        }

        /// <summary>The templates of the menu (all for no menu), by name.</summary>
        public UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            return FindTable(selectedFields, (string.IsNullOrEmpty(parentCode) ? "1=1" : "idmenu='" + parentCode.Replace("'", "''") + "'") + " order by name");
        }

        private static ReportTableCol NewColumn(DTOPropertyDTO property, int showIndex, string selectFieldName)
        {
            string type = (property.Type ?? "").ToLowerInvariant();
            int dataType = type == "int" || type == "decimal" || type == "double" || type == "long" ? 1 : type == "date" || type == "datetime" ? 2 : 0;
            return new ReportTableCol { Name = property.Name, FieldName = property.Name, Title = property.Title, OriginalTitle = property.Title,
                SelectFieldName = selectFieldName, DataType = dataType, CanSum = dataType == 1 ? 1 : 0, CanDisplay = true, Display = true, ShowIndex = showIndex, Width = 100 };
        }

        private static string Value(GenerateReportDataByDTONameContext cxt, string key)
        {
            string value;
            return cxt.DynamicPropertys != null && cxt.DynamicPropertys.TryGetValue(key, out value) ? value : null;
        }
    }
}
