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
