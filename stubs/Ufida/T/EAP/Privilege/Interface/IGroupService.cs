// Stand-in for the platform's role (group) service (Ufida.T.EAP.Privilege.Interface.IGroupService).
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IGroupService
    {
        /// <summary>The role's users (column UserID).</summary>
        UFTable FindUser(string groupId);
        bool Delete(Ufida.T.EAP.Privilege.GroupDTO group);
        /// <summary>Whether the role has users.</summary>
        bool CheckUser(string groupId);
        /// <summary>The roles (columns id, name).</summary>
        UFTable FindAll();
        /// <summary>The role of that id; null when there is none.</summary>
        Ufida.T.EAP.Privilege.GroupDTO FindById(System.Guid id);
    }
}
