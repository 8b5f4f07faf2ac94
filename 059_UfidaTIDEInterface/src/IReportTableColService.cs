/*
 * ReportTableCol contract that inherits the generic entity interfaces. It adds a delete by string
 * id and an untyped export list.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Report.DTO;
    using System.Collections;

    public interface IReportTableColService : IEntityService<ReportTableCol>, IPrintCount<ReportTableCol>, IEntityFindService<ReportTableCol>
    {
        void DeleteCurAndSysTableCol(string id);
        IList FindExportList();
    }
}
