// Stand-in for the platform's period service (implements Ufida.T.SM.PeriodSetting.Interface.IPeriodService): reads the periods from SM_Period.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Data;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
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
        public int GetPeriodInfo(int year, int period, ref PeriodDTO periodDTO)
        {
            periodDTO = First("currentyear = " + year + " and currentperiod = " + period, null);
            return periodDTO == null ? -1 : 0;
        }

        public PeriodDTO GetFirstPeriodInfo(int year)
        {
            return First("currentyear = " + year, "currentperiod");
        }

        /// <summary>"year.period" of the ledger's enable date (the SM/StdAccount option), else of the account's first period.</summary>
        public string GetEnableYearAndPeriod()
        {
            AccInformationDTO info = new FunctionEnableService().GetAccountInfo("SM", "StdAccount");
            PeriodDTO period = info != null && info.EnablePeriod != null ? info.EnablePeriod : First("1=1", "begindate");
            return period == null ? "" : period.CurrentYear + "." + period.CurrentPeriod;
        }

        public IList<PeriodDTO> GetPeriodOnlyList(int year)
        {
            var cmd = new OqlCommand { WhereOql = "currentyear = " + year + " order by currentperiod" };
            return new NewDTOPersister().Search(new PeriodDTO(), cmd).Cast<PeriodDTO>().ToList();
        }

        /// <summary>The years of the account (column year).</summary>
        public UFTable GetYears()
        {
            return new UFTable(DBSessionFactory.getDBSession().findDataTable("select distinct currentyear as year from sm_period order by currentyear"));
        }

        /// <summary>The accounting year the date falls in (the calendar year where no period holds it).</summary>
        public int GetYear(DateTime date)
        {
            PeriodDTO period = GetPeriodInfo(date);
            return period == null ? date.Year : period.CurrentYear;
        }

        /// <summary>The number of the period the date falls in (0 if none).</summary>
        public int GetPeriod(DateTime date)
        {
            PeriodDTO period = GetPeriodInfo(date);
            return period == null ? 0 : period.CurrentPeriod;
        }

        private static PeriodDTO First(string where, string order)
        {
            var cmd = new OqlCommand { SelectOql = "top 1 this.*", WhereOql = where + " order by " + (order ?? "begindate") };
            IList list = new NewDTOPersister().Search(new PeriodDTO(), cmd);
            return list.Count == 0 ? null : (PeriodDTO)list[0];
        }

        /// <summary>The period of the account set's database (dsName) with that id.</summary>
        public PeriodDTO FindDTOByID(string dsName, string periodId)
        {
            DBSession session = DBSessionFactory.getDBSession(dsName);
            session.addParamenter("@id", periodId ?? "");
            return Periods(session, "cast(id as varchar) = @id").FirstOrDefault();
        }

        public PeriodDTO GetNextPeriodInfo(string dsName, Ufida.T.EAP.DataStruct.Context.PeriodDTO period)
        {
            DBSession session = DBSessionFactory.getDBSession(dsName);
            session.addParamenter("@y", period.CurrentYear);
            session.addParamenter("@p", period.CurrentPeriod);
            return Periods(session, "currentyear * 100 + currentperiod > @y * 100 + @p").FirstOrDefault();
        }

        /// <summary>The periods closed for that kind: rows of sm_period with bizclosed (Biz) or finclosed set.</summary>
        public IList<PeriodDTO> GetTerminalProcessedPeriods(string dsName, string periodType)
        {
            return Periods(DBSessionFactory.getDBSession(dsName), (periodType == "Biz" ? "bizclosed" : "finclosed") + " = 1");
        }

        private static List<PeriodDTO> Periods(DBSession session, string where)
        {
            var periods = new List<PeriodDTO>();
            foreach (System.Data.DataRow row in session.findDataTable("select id, currentyear, currentperiod, begindate, enddate from sm_period where " + where + " order by currentyear, currentperiod").Rows)
                periods.Add(new PeriodDTO { ID = row["id"], CurrentYear = System.Convert.ToInt32(row["currentyear"]), CurrentPeriod = System.Convert.ToInt32(row["currentperiod"]),
                    BeginDate = System.Convert.ToDateTime(row["begindate"]), EndDate = System.Convert.ToDateTime(row["enddate"]) });
            return periods;
        }
    }
}
