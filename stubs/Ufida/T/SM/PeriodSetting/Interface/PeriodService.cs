// Stand-in for the platform's period service (implements Ufida.T.SM.PeriodSetting.Interface.IPeriodService): reads the periods from SM_Period.
using System;
using System.Collections;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.SM.PeriodSetting.Interface
{
    public class PeriodService : IPeriodService
    {
        /// <summary>The period the date falls in (null if none).</summary>
        public PeriodDTO GetPeriodInfo(DateTime date)
        {
            return First("begindate <= '" + date.ToString("yyyy-MM-dd HH:mm:ss") + "' and enddate >= '" + date.ToString("yyyy-MM-dd") + "'", null);
        }

        /// <summary>The period of the year with that number; null if there is none.</summary>
        public void GetPeriodInfo(int year, int period, ref PeriodDTO periodDTO)
        {
            periodDTO = First("currentyear = " + year + " and currentperiod = " + period, null);
        }

        public PeriodDTO GetFirstPeriodInfo(int year)
        {
            return First("currentyear = " + year, "currentperiod");
        }

        private static PeriodDTO First(string where, string order)
        {
            var cmd = new OqlCommand { SelectOql = "top 1 this.*", WhereOql = where + " order by " + (order ?? "begindate") };
            IList list = new NewDTOPersister().Search(new PeriodDTO(), cmd);
            return list.Count == 0 ? null : (PeriodDTO)list[0];
        }
    }
}
