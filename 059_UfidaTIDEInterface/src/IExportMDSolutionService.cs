/*
 * Combines the entity, print-count and find service contracts for ExportMDSolutionDTO, adding no
 * members.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;

    public interface IExportMDSolutionService : IEntityService<ExportMDSolutionDTO>, IPrintCount<ExportMDSolutionDTO>, IEntityFindService<ExportMDSolutionDTO>
    {
    }
}
