/*
 * Contract for ReportSolution that inherits the generic entity interfaces. It adds a delete by
 * menu code that returns an int, an untyped export list, a lookup by name and a table query that
 * takes a DTO and an id.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.Report.DTO;
    using System.Collections;

    public interface IReportSolutionService : IEntityService<ReportSolution>, IPrintCount<ReportSolution>, IEntityFindService<ReportSolution>
    {
        int DelReportMetaByMenuCode(string menuCode);
        IList FindExportList();
        ReportSolution FindByNamePublicDefault(string name);
        UFTable FindTableById(DTO dto, string id);
    }
}
