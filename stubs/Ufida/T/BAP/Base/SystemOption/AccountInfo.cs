// Stand-in for the platform's account information of the signed-in session (Ufida.T.BAP.Base.SystemOption.AccountInfo): the login period.
using System;

namespace Ufida.T.BAP.Base.SystemOption
{
    public class AccountInfo
    {
        /// <summary>The period the login date (Ufida.T.BAP.Util.LoginInfoHelper) falls in; null when SM_Period has none.</summary>
        public Ufida.T.EAP.DataStruct.Context.PeriodDTO LoginPeriod
        {
            get
            {
                Ufida.T.EAP.DataStruct.Context.PeriodDTO period = null;
                new Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfoService().GetPeriodInfo(Ufida.T.BAP.Util.LoginInfoHelper.GetLoginDate(), ref period);
                return period;
            }
        }
    }
}
