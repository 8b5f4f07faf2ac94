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

        UserDTO GetCurrentUser();

        void UpdateShowNewFuncIntro(Guid userId, int value);
    }
}
