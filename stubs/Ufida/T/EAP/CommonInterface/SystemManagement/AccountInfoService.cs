// Stand-in implementation of the account-option service (AccountInfo): the options are rows of eap_accinformation,
// one a name (the module named with it is not kept).
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public class AccountInfoService : AccountInfo
    {
        public AccountInfoDTO GetAccountInfo(string sysID, string name)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@name", name);
            object value = session.findValue("select value from eap_accinformation where name = @name");
            return new AccInformationDTO { SysID = sysID, Name = name, Value = value as string };
        }

        public int QuantityPrecision
        {
            get
            {
                return GetQuantityDecimalDigits("QuantityPrecision");
            }
        }

        public Ufida.T.SM.PeriodSetting.DTO.PeriodDTO GetFirstPeriodInfo()
        {
            return Period(null, "currentyear, currentperiod");
        }

        public PeriodDTO GetLastPeriodInfo()
        {
            return Period(null, "currentyear desc, currentperiod desc");
        }

        public PeriodDTO GetNextPeriodInfo(PeriodDTO period)
        {
            return period == null ? null : Period("currentyear * 100 + currentperiod > " + (period.CurrentYear * 100 + period.CurrentPeriod), "currentyear, currentperiod");
        }

        public void GetPeriodInfo(int year, int period, ref PeriodDTO periodDTO)
        {
            periodDTO = Period("currentyear = " + year + " and currentperiod = " + period, "currentyear");
        }

        public void GetPeriodInfo(System.DateTime date, ref PeriodDTO periodDTO)
        {
            periodDTO = Period("begindate <= '" + date.ToString("yyyy-MM-dd HH:mm:ss") + "' and enddate >= '" + date.ToString("yyyy-MM-dd") + "'", "begindate");
        }

        public PeriodDTO GetFirstNoTerminalProcessedPeriod()
        {
            return GetLastPeriodInfo();
        }

        public int GetQuantityDecimalDigits(string optionName)
        {
            int digits;
            AccountInfoDTO option = GetAccountInfo("", optionName);
            return option != null && int.TryParse(option.Value, out digits) ? digits : 2;
        }

        /// <summary>The first SM_Period row in that order that meets the condition, as a period DTO; null if none.</summary>
        private static Ufida.T.SM.PeriodSetting.DTO.PeriodDTO Period(string where, string order)
        {
            System.Data.DataTable table = DBSessionFactory.getDBSession().findDataTable("select id, currentyear, currentperiod, begindate, enddate from sm_period"
                + (where == null ? "" : " where " + where) + " order by " + order + " limit 1");
            if (table.Rows.Count == 0)
                return null;
            System.Data.DataRow row = table.Rows[0];
            return new Ufida.T.SM.PeriodSetting.DTO.PeriodDTO
            {
                ID = row["id"],
                CurrentYear = System.Convert.ToInt32(row["currentyear"]),
                CurrentPeriod = System.Convert.ToInt32(row["currentperiod"]),
                BeginDate = System.Convert.ToDateTime(row["begindate"]),
                EndDate = System.Convert.ToDateTime(row["enddate"])
            };
        }

        public Ufida.T.EAP.DataStruct.Context.PeriodDTO getChildDto(Ufida.T.SM.PeriodSetting.DTO.PeriodDTO period)
        {
            return period == null ? null : new Ufida.T.EAP.DataStruct.Context.PeriodDTO { ID = period.ID, CurrentYear = period.CurrentYear, CurrentPeriod = period.CurrentPeriod,
                BeginDate = period.BeginDate, EndDate = period.EndDate };
        }
    }
}
