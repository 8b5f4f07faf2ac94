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
    }
}
