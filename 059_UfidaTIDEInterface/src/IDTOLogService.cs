/*
 * Combines the entity, print-count and find contracts for DTOLogDTO, adding nothing.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;

    public interface IDTOLogService : IEntityService<DTOLogDTO>, IPrintCount<DTOLogDTO>, IEntityFindService<DTOLogDTO>
    {
    }
}
