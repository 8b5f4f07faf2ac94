/*
 * Combines the entity, print-count and find service contracts for CreateNewDTO, adding nothing.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;

    public interface ICreateNewService : IEntityService<CreateNewDTO>, IPrintCount<CreateNewDTO>, IEntityFindService<CreateNewDTO>
    {
    }
}
