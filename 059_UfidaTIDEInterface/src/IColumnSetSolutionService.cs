/*
 * Contract for ColumnSetSolutionDTO that inherits the generic entity, print-count and find
 * interfaces. It adds an untyped export list, a Copy from a named source solution and creation
 * from a DTOObjDTO, and both of these return the resulting solution.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;
    using Ufida.T.EAP.QueryExt;
    using System.Collections;

    public interface IColumnSetSolutionService : IEntityService<ColumnSetSolutionDTO>, IPrintCount<ColumnSetSolutionDTO>, IEntityFindService<ColumnSetSolutionDTO>
    {
        IList FindExportList();
        ColumnSetSolutionDTO Copy(string sourceSolutionName, ParamContext pc);
        ColumnSetSolutionDTO CreateByDtoInfo(DTOObjDTO dto);
    }
}
