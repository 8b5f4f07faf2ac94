// Stand-in for the accounting period DTO (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO): one period of a year, a row of SM_Period.
using System;

namespace Ufida.T.SM.PeriodSetting.DTO
{
    [Serializable]
    public class PeriodDTO : Ufida.T.EAP.DataStruct.Context.PeriodDTO
    {
        // CurrentYear, CurrentPeriod, BeginDate, EndDate (and DBegin, DEnd): from the context period it extends.

        /// <summary>The period's year has been closed (carried forward) for business.</summary>
        public bool IsBizTerminalClosing { get; set; }
    }
}
