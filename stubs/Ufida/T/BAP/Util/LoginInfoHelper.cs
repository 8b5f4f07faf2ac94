// Stand-in for the platform's login helper under its other name (Ufida.T.BAP.Util.LoginInfoHelper): the same answers as Ufida.T.BAP.Base.Util.LoginInfoHelper.
using System;

namespace Ufida.T.BAP.Util
{
    public static class LoginInfoHelper
    {
        public static DateTime GetLoginDate()
        {
            return Ufida.T.BAP.Base.Util.LoginInfoHelper.GetLoginDate();
        }

        public static object GetUserID()
        {
            return Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID();
        }

        /// <summary>The signed-in account's year has been carried forward (the SM option "IsCurrentAccountTransfer" is 1).</summary>
        public static bool IsCarriedForward()
        {
            return Ufida.T.SM.AccountOption.Interface.AccountOptionService.Read("SM", "IsCurrentAccountTransfer") == "1";
        }
    }
}
