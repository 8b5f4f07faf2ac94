// Stand-in for the platform's period in the login context (Ufida.T.EAP.DataStruct.Context.PeriodDTO): the base of the SM period DTO.
using System;

namespace Ufida.T.EAP.DataStruct.Context
{
    [Serializable]
    public class PeriodDTO : Ufida.T.EAP.Domains.DTO
    {
        // One storage for the period's year, number and dates (the SM_Period columns); the platform's other names for them
        // (ICurrentYear/IYear, IID/ICurrentPeriod, DBegin, DEnd) read and write the same values.
        public int CurrentYear { get; set; }
        public int CurrentPeriod { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>The id of the account the period belongs to.</summary>
        public string CAccID { get; set; }
        /// <summary>The year of the period.</summary>
        public int ICurrentYear { get { return CurrentYear; } set { CurrentYear = value; } }
        public int IYear { get { return CurrentYear; } set { CurrentYear = value; } }
        /// <summary>The number of the period in its year.</summary>
        public int IID { get { return CurrentPeriod; } set { CurrentPeriod = value; } }
        public int ICurrentPeriod { get { return CurrentPeriod; } set { CurrentPeriod = value; } }
        public DateTime DBegin { get { return BeginDate; } set { BeginDate = value; } }
        public DateTime DEnd { get { return EndDate; } set { EndDate = value; } }
    }
}
