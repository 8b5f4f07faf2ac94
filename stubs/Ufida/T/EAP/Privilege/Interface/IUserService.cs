// Stand-in for the platform's user service (Ufida.T.EAP.Privilege.Interface.IUserService).
using System;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IUserService
    {
        /// <summary>Whether the user is in the account managers' role.</summary>
        bool IsAccountManager(string userId);
        /// <summary>The user of that id; a DTO with no name when there is none.</summary>
        UserDTO FindById(Guid id);
        /// <summary>The user's roles (column GroupId).</summary>
        UFTable FindUserGroup(string userId);
        /// <summary>The user of that name (columns id, name).</summary>
        UFTable GetUserByName(string userName);
        /// <summary>Whether other data still refers to the user (pending workflow tasks).</summary>
        bool CheckUserRefed(string userId, string[] errors);
        bool Create(Ufida.T.EAP.Privilege.UserDTO user);
        bool Update(Ufida.T.EAP.Privilege.UserDTO user);
        /// <summary>Makes the roles given the user's roles.</summary>
        void AssignUserToGroup(Ufida.T.EAP.Privilege.UserDTO user, System.Collections.Generic.IList<Ufida.T.EAP.Privilege.GroupDTO> groups);
        /// <summary>The same for a user leaving the independent users.</summary>
        void AssignDLUserToGroup(Ufida.T.EAP.Privilege.UserDTO user, System.Collections.Generic.IList<Ufida.T.EAP.Privilege.GroupDTO> groups);
        void ClearUserSessionCache(string userId);
        bool Delete(Ufida.T.EAP.Privilege.UserDTO user);
        /// <summary>The roles (groups) the user belongs to.</summary>
        System.Collections.Generic.List<Ufida.T.EAP.Privilege.GroupDTO> FindGroupObjects(string userId);
        /// <summary>The user tree: roles (ParentID null) and their users (columns Id, ParentID, Name, RealName, MarketingName, isStop, Category).</summary>
        UFTable ConstructUserMenu();
        UFTable GetUserMenu(string userId, AccountCharacterEnum accountCharacter);

        Ufida.T.EAP.Privilege.DTO.UserDTO GetCurrentUser();

        void UpdateShowNewFuncIntro(Guid userId, int value);

        bool IsHeadMarketingOrgan(string userId);

        bool ChangeSystemPassWord(string userName, string oldPassword, string newPassword);

        UFTable GetUserByName(string dsName, string userName, int flag);

        bool ChangePassWord(string dsName, string userId, string oldPassword, string newPassword);
    }
}
