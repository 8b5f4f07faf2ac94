/*
 * Combines the entity, print-count and find service contracts for ReportRelationEntityDTO, adding
 * no members.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Report.DTO;

    public interface IReportRelationEntityService : IEntityService<ReportRelationEntityDTO>, IPrintCount<ReportRelationEntityDTO>, IEntityFindService<ReportRelationEntityDTO>
    {
    }
}
