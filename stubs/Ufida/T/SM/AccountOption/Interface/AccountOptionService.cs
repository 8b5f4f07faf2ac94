// Stand-in for the platform's account option service (implements Ufida.T.SM.AccountOption.Interface.IAccountOptionService):
// an option of a module is a row of sm_accinformation (sysid = module, name, value); an option never set has no value.
using Ufida.T.EAP.Dal;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.AccountOption.Interface
{
    public class AccountOptionService : IAccountOptionService
    {
        public AccInformationDTO GetAccountInfo(string moduleName, string name)
        {
            return new AccInformationDTO { SysID = moduleName, Name = name, Value = Read(moduleName, name) };
        }

        public AccInformationDTO GetAccountInfo(string name)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", name);
            System.Data.DataTable rows = session.findDataTable("select sysid, value from sm_accinformation where name=@name");
            return rows.Rows.Count == 0 ? null : new AccInformationDTO { SysID = rows.Rows[0]["sysid"] as string, Name = name, Value = rows.Rows[0]["value"] as string };
        }

        /// <summary>The option's value, or null when it was never set.</summary>
        public static string Read(string moduleName, string name)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("sysid", moduleName ?? "");
            session.addParamenter("name", name);
            object value = session.findValue("select value from sm_accinformation where sysid=@sysid and name=@name");
            return value == null || value == System.DBNull.Value ? null : value.ToString();
        }

        /// <summary>An option by name (whatever module set it), converted to the type asked; an option never set gives the
        /// type's default (false, 0, null).</summary>
        public object GetAccValue(System.Type valueType, string optionName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", optionName);
            object value = session.findValue("select value from sm_accinformation where name=@name");
            if (value == null || value == System.DBNull.Value)
                return valueType.IsValueType ? System.Activator.CreateInstance(valueType) : null;
            if (valueType == typeof(bool))
                return value.ToString() == "1" || string.Equals(value.ToString(), "true", System.StringComparison.OrdinalIgnoreCase);
            return System.Convert.ChangeType(value, valueType);
        }

        /// <summary>Whether the password is the one kept in the option (sm_accinformation, any module); an option never set lets no password pass.</summary>
        public bool IsPasswordValid(string optionName, string password)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", optionName);
            object value = session.findValue("select value from sm_accinformation where name=@name");
            return value is string && (string)value == (password ?? "");
        }

        /// <summary>Options are read from sm_accinformation each time: no cache to clear.</summary>
        public void ClearAccountInfoCache(string dsName)
        {
        }

        /// <summary>Options are plain rows of sm_accinformation: nothing is derived from them to redo.</summary>
        public void DoAllAccOperator(string dsName)
        {
        }

        public System.Collections.Generic.IList<AccInformationDTO> GetAccountInfoList(string moduleName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("sysid", moduleName ?? "");
            var list = new System.Collections.Generic.List<AccInformationDTO>();
            foreach (System.Data.DataRow row in session.findDataTable("select sysid, name, value from sm_accinformation where @sysid = '' or sysid = @sysid").Rows)
                list.Add(new AccInformationDTO { SysID = row["sysid"] as string, Name = row["name"] as string, Value = row["value"] as string });
            return list;
        }
    }
}
