/*
 * Combines the entity, print-count and find service contracts for SearchPlanItemAA, adding no
 * members.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;

    public interface ISearchPlanItemService : IEntityService<SearchPlanItemAA>, IPrintCount<SearchPlanItemAA>, IEntityFindService<SearchPlanItemAA>
    {
    }
}
