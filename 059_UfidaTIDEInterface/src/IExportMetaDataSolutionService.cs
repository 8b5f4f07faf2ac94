/*
 * Combines the entity, print-count and find service contracts for ExportMetaDataSolution, adding
 * no members.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;

    public interface IExportMetaDataSolutionService : IEntityService<ExportMetaDataSolution>, IPrintCount<ExportMetaDataSolution>, IEntityFindService<ExportMetaDataSolution>
    {
    }
}
