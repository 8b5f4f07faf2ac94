/*
 * Combines the entity, print-count and find service contracts for MenuTreeRelationDTO, adding no
 * members.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;

    public interface IMenuTreeRelationService : IEntityService<MenuTreeRelationDTO>, IPrintCount<MenuTreeRelationDTO>, IEntityFindService<MenuTreeRelationDTO>
    {
    }
}
