// Stand-in for the platform's system options of the web layer (Ufida.T.LANVAVIA.Util.GetSystemOption): the account's
// opening date is the start of its first period (SM_Period); the earliest date when it has none.
using System;

namespace Ufida.T.LANVAVIA.Util
{
    public static class GetSystemOption
    {
        /// <summary>The module (pu, sa, ...) runs its vouchers as one merged process (its option "HasMergeProcess" is 1).</summary>
        public static bool HasMergeProcess(string module)
        {
            return Ufida.T.SM.AccountOption.Interface.AccountOptionService.Read((module ?? "").ToUpper(), "HasMergeProcess") == "1";
        }
        public static DateTime GetOpenDate()
        {
            var period = new Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfoService().GetFirstPeriodInfo();
            return period == null ? DateTime.MinValue : period.BeginDate;
        }

        /// <summary>Inventories are kept in classes (the AA option "InventoryClassified" is 1).</summary>
        public static bool HasInventoryClassified()
        {
            return Ufida.T.SM.AccountOption.Interface.AccountOptionService.Read("AA", "InventoryClassified") == "1";
        }

        /// <summary>The current account's year has been carried forward (the SM option "IsCurrentAccountTransfer" is 1).</summary>
        public static bool IsCurrentAccountTransfer()
        {
            return Ufida.T.SM.AccountOption.Interface.AccountOptionService.Read("SM", "IsCurrentAccountTransfer") == "1";
        }
    }
}
