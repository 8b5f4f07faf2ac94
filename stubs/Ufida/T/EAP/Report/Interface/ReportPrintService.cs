// Stand-in for the report module's print service (Ufida.T.EAP.Report.Interface.IReportPrint) over the report metadata tables: the
// printable items of a report (eap_reporttemplate by name) are the filter items of its default solution (eap_reportfilteritem), its
// columns those of the solution (eap_reporttablecol, a column under its parent by idparent, in show order).
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.EAP.Report.Interface
{
    public class ReportPrintService : IReportPrint
    {
        /// <summary>The report's print description; empty when the report has no solution.</summary>
        public ReportPrintTemplate GetReportTemplateInfo(string reportName)
        {
            var template = new ReportPrintTemplate();
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", reportName);
            object solution = session.findValue("select s.id from eap_reportsolution s join eap_reporttemplate t on t.id = s.ideap_reporttemplate"
                + " where t.name = @name order by s.isdefault desc, s.id limit 1");
            if (solution == null)
                return template;
            foreach (DataRow row in Rows("select fieldname, displayname from eap_reportfilteritem where ideap_reportsolution = @id order by fieldname", solution))
                template.ReportItem.Add(new ReportPrintDataItem { Name = row["fieldname"] as string, ShowedName = row["displayname"] as string, Title = row["displayname"] as string });
            var columns = new Dictionary<string, ReportColumnPrint>();
            var parents = new Dictionary<string, string>();
            foreach (DataRow row in Rows("select id, idparent, fieldname, title, candisplay, datatype from eap_reporttablecol where ideap_reportsolution = @id order by showindex, id", solution))
            {
                columns[row["id"].ToString()] = new ReportColumnPrint
                {
                    Name = row["fieldname"] as string, Title = row["title"] as string, DataType = row["datatype"].ToString(),
                    CanDisplay = row["candisplay"] == System.DBNull.Value || System.Convert.ToInt32(row["candisplay"]) != 0
                };
                parents[row["id"].ToString()] = row["idparent"] as string;
            }
            foreach (KeyValuePair<string, ReportColumnPrint> column in columns)
            {
                ReportColumnPrint parent;
                if (parents[column.Key] != null && columns.TryGetValue(parents[column.Key], out parent))
                {
                    column.Value.Parent = parent;
                    parent.Children.Add(column.Value);
                }
                else
                    template.ReportCol.Add(column.Value);
            }
            return template;
        }

        private static IEnumerable<DataRow> Rows(string sql, object solution)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", solution);
            return session.findDataTable(sql).Rows.Cast<DataRow>();
        }
    }
}
