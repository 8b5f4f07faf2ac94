/*
 * GroupItemInfo contract that inherits the generic entity interfaces and adds a delete by string
 * group id.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.QueryExt.DTO;

    public interface IGroupItemService : IEntityService<GroupItemInfo>, IPrintCount<GroupItemInfo>, IEntityFindService<GroupItemInfo>
    {
        void DeleteGroupInfo(string groupId);
    }
}
