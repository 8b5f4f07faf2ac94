// Stand-in for the platform's function-enable service (implements Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable): the enable
// date of a module's function is a row of sm_accinformation (sysid = module, name = function, value = date); its period comes from SM_Period.
using System;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.PeriodSetting.Interface;

namespace Ufida.T.SM.FunctionEnableSetting.Interface
{
    public class FunctionEnableService : IFunctionEnable
    {
        /// <summary>The option, with the period of its enable date; null when the function is not enabled.</summary>
        public AccInformationDTO GetAccountInfo(string moduleName, string functionName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("sysid", moduleName ?? "");
            session.addParamenter("name", functionName);
            object value = session.findValue("select value from sm_accinformation where sysid=@sysid and name=@name");
            if (value == null || value == DBNull.Value)
                return null;
            var info = new AccInformationDTO { SysID = moduleName, Name = functionName, Value = value.ToString() };
            DateTime date;
            if (DateTime.TryParse(info.Value, out date))
                info.EnablePeriod = new PeriodService().GetPeriodInfo(date);
            return info;
        }

        /// <summary>The function is enabled in any module (it has an enable date).</summary>
        public bool IsEnable(string functionName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", functionName);
            return session.getCount("sm_accinformation", "name=@name and value is not null") > 0;
        }

        /// <summary>The enabled functions of the account: the rows of sm_accinformation.</summary>
        public System.Collections.Generic.IList<AccInformationDTO> FindList()
        {
            var list = new System.Collections.Generic.List<AccInformationDTO>();
            System.Data.DataTable table = DBSessionFactory.getDBSession().findDataTable("select sysid, name, value from sm_accinformation");
            foreach (System.Data.DataRow row in table.Rows)
                list.Add(new AccInformationDTO { SysID = row["sysid"].ToString(), Name = row["name"].ToString(), Value = row["value"].ToString() });
            return list;
        }

        /// <summary>The enable dates are plain rows of sm_accinformation: nothing is derived from them to redo.</summary>
        public void DoAllFunctionOperator(string dsName)
        {
        }

        public System.Collections.Generic.IList<AccInformationDTO> FindAllFunList(string dsName)
        {
            return FindList();
        }

        /// <summary>By enable date (the value), earliest first.</summary>
        public System.Collections.Generic.IList<AccInformationDTO> OrderFunList(System.Collections.Generic.IList<AccInformationDTO> funList)
        {
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(funList, f => f.Value, StringComparer.Ordinal));
        }
    }
}
