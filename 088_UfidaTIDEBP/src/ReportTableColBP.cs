/*
 * Keeps a report column mirrored in the public default solution that shares its solution's name.
 * After a column is created or deleted through the base class, the matching column in that system
 * solution is added or removed. Nothing extra happens when the column already belongs to that
 * system solution or when no such solution exists. DeleteCurAndSysTableCol loads a column by ID
 * and runs the same Delete path.
 */
namespace Ufida.T.IDE.BP {
    using Ufida.T.BAP.Base;
    using Ufida.T.BAP.BusinessApplication.Entity;
    using Ufida.T.Util.Message;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.IDE.BE;
    using Ufida.T.IDE.Interface;
    using Ufida.T.EAP.DTO.Interface;
    using Ufida.T.EAP.MetaInfo;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.Data; // the UFTable of the persister's SearchTable

    public class ReportTableColBP : BusinessEntityBpBase<ReportTableColBE, ReportTableCol>, IReportTableColService {
        public System.Collections.IList FindExportList() {
            return base.Be.FindList("", "");
        }

        public override void Create(ReportTableCol dto) {
            base.Create(dto);
            //新建报表列时，同步新建系统报表列
            CreateSynSystemTableCol(dto);
        }

        //删除报表列时，如果系统报表列中存在该报表列，则删除系统报表列
        public override void Delete(ReportTableCol dto) {
            base.Delete(dto);
            DeleteSynSystemTableCol(dto);
        }

        //创建同步的报表列
        private void CreateSynSystemTableCol(ReportTableCol col) {
            NewDTOPersister persiter = new NewDTOPersister();
            OqlCommand oql = new OqlCommand();
            oql.SelectOql = "name";
            // First looks up the name of the column's own solution, then reuses the OQL command to
            // find the public default solution with that name.
            oql.WhereOql = "id='" + col.Ideap_reportsolution + "'";
            UFTable rsTable = persiter.SearchTable(new ReportSolution(), oql);
            oql.SelectOql = "id";
            oql.WhereOql = "name='" + EscapeQuotes(rsTable.DataTable.Rows[0]["name"].ToString()) + "' and isPublic=1 and isDefault=1";
            UFTable sysSolutionTable = persiter.SearchTable(new ReportSolution(), oql);
            if (sysSolutionTable.DataTable.Rows.Count == 0) return;
            string sysSoluton = sysSolutionTable.DataTable.Rows[0]["id"].ToString();
            // IDs are compared ignoring case, and a column that already sits in the system
            // solution is not copied onto itself.
            if (!sysSoluton.Equals(col.Ideap_reportsolution.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
                // The clone gets a fresh ID and is pointed at the system solution. It is saved
                // through the persister rather than through Create, so the copy does not trigger
                // another round of mirroring.
                ReportTableCol sameCol = (ReportTableCol)col.Clone();
                sameCol.ID = ObjectID.NewObjectID().ToString();
                sameCol.Ideap_reportsolution = sysSolutionTable.DataTable.Rows[0]["id"].ToString();
                persiter.SaveDto(sameCol);
            }
        }

        //删除同步的报表列
        private void DeleteSynSystemTableCol(ReportTableCol col) {
            NewDTOPersister persiter = new NewDTOPersister();
            OqlCommand oql = new OqlCommand();
            oql.SelectOql = "name";
            oql.WhereOql = "id='" + col.Ideap_reportsolution + "'";
            UFTable rsTable = persiter.SearchTable(new ReportSolution(), oql);
            oql.SelectOql = "id";
            oql.WhereOql = "name='" + EscapeQuotes(rsTable.DataTable.Rows[0]["name"].ToString()) + "' and isPublic=1 and isDefault=1";
            UFTable sysSolutionTable = persiter.SearchTable(new ReportSolution(), oql);
            if (sysSolutionTable.DataTable.Rows.Count == 0) return;
            string sysSoluton = sysSolutionTable.DataTable.Rows[0]["id"].ToString();
            if (!sysSoluton.Equals(col.Ideap_reportsolution.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
                OqlCommand queryOql = new OqlCommand();
                // The system column is matched by FieldName, and only the first match is removed;
                // this again goes through the persister, so no further sync runs.
                queryOql.WhereOql = string.Format("ideap_reportsolution='{0}' and fieldName='{1}'", EscapeQuotes(sysSoluton), EscapeQuotes(col.FieldName));
                var sysCols = persiter.Search(new ReportTableCol(), queryOql);
                if (sysCols.Count > 0)
                    persiter.Delete((ReportTableCol)sysCols[0]);
            }
        }

        public void DeleteCurAndSysTableCol(string id) {
            NewDTOPersister persiter = new NewDTOPersister();
            ReportTableCol col = (ReportTableCol)persiter.SearchByID(new ReportTableCol(), id);
            // Goes through this class's Delete, so the system copy is removed as well.
            Delete(col);
        }

        private static string EscapeQuotes(string value) {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
