// Stand-in for the platform's user service (Ufida.T.EAP.Privilege.Interface.IUserService).
using System;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IUserService
    {
        UFTable GetUserMenu(string userId, AccountCharacterEnum accountCharacter);

        Ufida.T.EAP.Privilege.DTO.UserDTO GetCurrentUser();

        void UpdateShowNewFuncIntro(Guid userId, int value);

        bool ChangeSystemPassWord(string userName, string oldPassword, string newPassword);

        UFTable GetUserByName(string dsName, string userName, int flag);

        bool ChangePassWord(string dsName, string userId, string oldPassword, string newPassword);
    }
}
