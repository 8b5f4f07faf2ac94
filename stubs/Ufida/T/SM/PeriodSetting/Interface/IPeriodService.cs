// Stand-in for the period service interface (Ufida.T.SM.PeriodSetting.Interface.IPeriodService): the periods of the account.
using System;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.SM.PeriodSetting.Interface
{
    public interface IPeriodService
    {
        PeriodDTO FindDTOByID(string dsName, string periodId);
        PeriodDTO GetNextPeriodInfo(string dsName, Ufida.T.EAP.DataStruct.Context.PeriodDTO period);
        /// <summary>The periods whose month-end is done (of the kind: Biz or Fin).</summary>
        System.Collections.Generic.IList<PeriodDTO> GetTerminalProcessedPeriods(string dsName, string periodType);
        PeriodDTO GetPeriodInfo(DateTime date);
        /// <summary>0 when the period is found (periodDTO: it), -1 when there is none.</summary>
        int GetPeriodInfo(int year, int period, ref PeriodDTO periodDTO);
        PeriodDTO GetFirstPeriodInfo(int year);
        string GetEnableYearAndPeriod();
        System.Collections.Generic.IList<PeriodDTO> GetPeriodOnlyList(int year);
        Ufida.T.EAP.Data.UFTable GetYears();
        int GetPeriod(DateTime date);
        int GetYear(DateTime date);
    }
}
