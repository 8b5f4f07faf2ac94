// Stand-in for the accounting period DTO (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO): one period of a year, a row of SM_Period.
using System;

namespace Ufida.T.SM.PeriodSetting.DTO
{
    [Serializable]
    public class PeriodDTO : Ufida.T.EAP.Domains.DTO
    {
        public int CurrentYear { get; set; }
        public int CurrentPeriod { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
