// Stand-in implementation of the platform's report metadata service (IReportService) on the report metadata tables the designer
// writes: templates and their fields (eap_reporttemplate, eap_reportfield), solutions with their columns, filter and carried items
// (eap_reportsolution, eap_reporttablecol, eap_reportfilteritem, eap_reportcarrieditem, eap_reportusercarrieditem) and the entities
// a report relates (eap_reportrelationentity). A report's columns are those of its public default solution (no user keeps his own).
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.EAP.Report.Interface
{
    public class ReportMetadataService : IReportService
    {
        public void DeleteReportTableCol(string colId)
        {
            Execute("delete from eap_reporttablecol where id=@p0", colId);
        }

        public System.Collections.IList GetReportFields(string reportTemplateId)
        {
            return Find(typeof(ReportField), "ideap_reporttemplate", reportTemplateId, 1);
        }

        public ReportRelationEntityDTO GetReportMainEntity(string reportName)
        {
            return Find(typeof(ReportRelationEntityDTO), "ismainentity=1 and reportname", reportName, 1).Cast<ReportRelationEntityDTO>().FirstOrDefault();
        }

        public string GetReportRelationEntityDTOName(string reportName, string entityName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("p0", reportName);
            session.addParamenter("p1", entityName);
            return session.findValue("select dtoname from eap_reportrelationentity where reportname=@p0 and entityname=@p1") as string;
        }

        public ReportSolution GetReportSolution(string solutionId)
        {
            return Find(typeof(ReportSolution), "id", solutionId, 3).Cast<ReportSolution>().FirstOrDefault();
        }

        public ReportTableCol GetTableColById(string colId)
        {
            return Find(typeof(ReportTableCol), "id", colId, 1).Cast<ReportTableCol>().FirstOrDefault();
        }

        /// <summary>Stores what the report page changed of its columns: shown or not, title, width and place.</summary>
        public void EditReportSolution(Ufida.T.EAP.ReportModel.ReportSolution solution)
        {
            string id = solution.ID ?? SolutionId(solution.ReportName ?? solution.Name);
            foreach (Ufida.T.EAP.ReportModel.ReportTableColumnInfo column in solution.Columns)
                Execute("update eap_reporttablecol set display=@p2, title=@p3, width=@p4, showindex=@p5 where ideap_reportsolution=@p0 and fieldname=@p1",
                    id, column.FieldName, column.Display ? 1 : 0, column.Title, column.Width, column.ShowIndex);
        }

        /// <summary>Adds the columns to the report's solution.</summary>
        public void AddCustomerTableCols(string reportName, bool isSystem, object userId, IList<ReportTableCol> cols, bool isDefault)
        {
            string id = SolutionId(reportName);
            var persister = new NewDTOPersister();
            foreach (ReportTableCol col in cols)
            {
                col.Ideap_reportsolution = id;
                col.Status = DTOStatus.New;
                persister.SaveDto(col);
            }
        }

        /// <summary>Deletes the columns of the report's solution that the condition selects.</summary>
        public void DeleteCustomerTableColsByWhere(string reportName, bool isSystem, object userId, string where)
        {
            Execute("delete from eap_reporttablecol where ideap_reportsolution=@p0" + (string.IsNullOrEmpty(where) ? "" : " and (" + where + ")"), SolutionId(reportName));
        }

        /// <summary>Deletes the report's template with its fields and its solutions with their columns, filter and carried items.</summary>
        public void DeleteReportMeta(string reportName)
        {
            Execute("delete from eap_reportusercarrieditem where solutionid in (select id from eap_reportsolution where name=@p0);"
                + " delete from eap_reportcarrieditem where ideap_reportsolution in (select id from eap_reportsolution where name=@p0);"
                + " delete from eap_reportfilteritem where ideap_reportsolution in (select id from eap_reportsolution where name=@p0);"
                + " delete from eap_reporttablecol where ideap_reportsolution in (select id from eap_reportsolution where name=@p0);"
                + " delete from eap_reportsolution where name=@p0;"
                + " delete from eap_reportfield where ideap_reporttemplate in (select id from eap_reporttemplate where name=@p0);"
                + " delete from eap_reporttemplate where name=@p0", reportName);
        }

        public void DeleteReportRelationEntity(string reportName)
        {
            Execute("delete from eap_reportrelationentity where reportname=@p0", reportName);
        }

        /// <summary>The public default solution of the template, null if it has none.</summary>
        public ReportSolution GetDefaultReportSolution(string templateId)
        {
            return Find(typeof(ReportSolution), "ispublic=1 and isdefault=1 and ideap_reporttemplate", templateId, 3).Cast<ReportSolution>().FirstOrDefault();
        }

        public UFTable GetReportTemplate(string selectFields, string whereSql)
        {
            return new UFTable(DBSessionFactory.getDBSession().findDataTable("select " + (string.IsNullOrEmpty(selectFields) ? "*" : selectFields)
                + " from eap_reporttemplate" + (string.IsNullOrEmpty(whereSql) ? "" : " where " + whereSql)));
        }

        public IList<ReportTableCol> GetOnlyReportTableColsByName(string reportName, object userId, bool isSystem)
        {
            return Find(typeof(ReportTableCol), "ideap_reportsolution", SolutionId(reportName), 1).Cast<ReportTableCol>().OrderBy(c => c.ShowIndex).ToList();
        }

        /// <summary>The id of the report's public default solution (the solution of the report's name).</summary>
        private static string SolutionId(string reportName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("p0", reportName);
            return session.findValue("select id from eap_reportsolution where name=@p0 order by isdefault desc, ispublic desc limit 1") as string;
        }

        /// <summary>The DTOs of the type whose column (the last word of the condition) has the value.</summary>
        private static System.Collections.IList Find(System.Type type, string condition, object value, int level)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("p0", value);
            var result = new System.Collections.ArrayList();
            foreach (DataRow row in session.findDataTable("select * from " + DTOTables.TableOfName(type.Name) + " where " + condition + "=@p0").Rows)
                result.Add(NewDTOPersister.Fill(type, row, level));
            return result;
        }

        private static void Execute(string sql, params object[] values)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < values.Length; i++)
                session.addParamenter("p" + i, values[i]);
            session.executeNonQuery(sql);
        }
    }
}
