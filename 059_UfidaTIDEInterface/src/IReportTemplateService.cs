/*
 * Contract for ReportTemplate that inherits the generic entity interfaces. It covers creating DTO
 * data, naming reports, building report columns from a DTO property, creating and dropping
 * template tables, generating report data through a context object, and export and parent-code
 * queries.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.Report.DTO;
    using System.Collections;
    using System.Collections.Generic;

    public interface IReportTemplateService : IEntityService<ReportTemplate>, IPrintCount<ReportTemplate>, IEntityFindService<ReportTemplate>
    {
        void CreateDtoData(DTOInfo dto);
        /// <summary>
        /// Overload that takes only a table name instead of a DTOInfo.
        /// </summary>
        void CreateDtoData(string tableName);
        string GenerateReportName(int reportType, string dtoName, string moduleCode);
        /// <summary>
        /// Returns a typed list of ReportTableCol for one property id. The solution id and report
        /// name are passed alongside the show index and field name.
        /// </summary>
        IList<ReportTableCol> GenerateTableColByDTOProperty(string propertyId, int showIndex, string selectFieldName, string solutionId, string reportName);
        void DropTemplateTable(string tableName);
        /// <summary>
        /// Takes a SQL string and a table name, and returns a bool.
        /// </summary>
        bool CreateTemplateWithSql(string strsql, string tableName);
        void GenerateReportDataByDTOName(GenerateReportDataByDTONameContext cxt);
        string GetEntityName(string reportName, string dtoName);
        IList FindExportList();
        UFTable FindTableByParent(string selectedFields, string parentCode);
    }
}
