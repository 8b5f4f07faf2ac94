// Stand-in for the platform's account-option service (Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo).
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public interface AccountInfo
    {
        /// <summary>The context period of an SM period (the same year, number and dates).</summary>
        Ufida.T.EAP.DataStruct.Context.PeriodDTO getChildDto(Ufida.T.SM.PeriodSetting.DTO.PeriodDTO period);

        /// <summary>The option of the module (sysID) by name; its Value is null when the account has none.</summary>
        AccountInfoDTO GetAccountInfo(string sysID, string name);

        /// <summary>The number of decimals of quantities (account option "QuantityPrecision", 2 when not set).</summary>
        int QuantityPrecision { get; }

        /// <summary>The first period of the account (SM_Period), null when there is none.</summary>
        Ufida.T.SM.PeriodSetting.DTO.PeriodDTO GetFirstPeriodInfo();

        /// <summary>The last period of the account, null when there is none.</summary>
        PeriodDTO GetLastPeriodInfo();

        /// <summary>The period after the given one, null after the last.</summary>
        PeriodDTO GetNextPeriodInfo(PeriodDTO period);

        /// <summary>The period of the year with that number (null if none).</summary>
        void GetPeriodInfo(int year, int period, ref PeriodDTO periodDTO);

        /// <summary>The period the date falls in (null if none).</summary>
        void GetPeriodInfo(System.DateTime date, ref PeriodDTO periodDTO);

        /// <summary>The first period not yet closed at month end (SM_Period.isclosed), else the last period.</summary>
        PeriodDTO GetFirstNoTerminalProcessedPeriod();

        /// <summary>The number of decimals the account option names (2 when not set).</summary>
        int GetQuantityDecimalDigits(string optionName);
    }
}
