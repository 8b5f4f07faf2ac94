// Stand-in for the system manager's period carry-forward service (implements Ufida.T.SM.Interface.IPeroidCarryForward): the new
// account set is a copy of the original's database (IBack's backup of it, restored into a database of the new set's own) that keeps
// the periods after the one carried forward; eap_account records it (carryfrom: the original's id) and marks the original carried
// (state 1). The whole database is copied, so the details, sales and stock documents come along whatever is chosen. The progress is
// kept for the page to poll; cancelling drops a set made by a carry-forward.
using System;
using System.Data;
using System.IO;
using System.Security.Principal;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Login;

namespace Ufida.T.SM.Interface
{
    public class PeroidCarryForwardService : IPeroidCarryForward
    {
        private static CarryForwardStateInf state = new CarryForwardStateInf { Message = "" };

        public void ClearCarryForwordState()
        {
            state = new CarryForwardStateInf { Message = "" };
        }

        public CarryForwardStateInf GetCarryForwordState()
        {
            return state;
        }

        /// <summary>Whether the period (year and number) is a closed period of the account set's database.</summary>
        public bool PeroidValidate(AccountStruct account, PeriodDTO period)
        {
            string dsName = new AccountManager().GetDsName(account.AccountNum.ToString());
            if (dsName == null)
                return false;
            DBSession session = DBSessionFactory.getDBSession(dsName);
            session.addParamenter("@y", period.IYear);
            session.addParamenter("@p", period.IID);
            return session.getCount("sm_period", "currentyear = @y and currentperiod = @p and (bizclosed = 1 or finclosed = 1)") > 0;
        }

        /// <summary>Drops the account set (its row and database) when a carry-forward made it, and marks the original not carried.</summary>
        public bool UnPeroidCarryForward(AccountStruct account, ref string state)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", account.AccountID.ToString());
            object original = session.findValue("select carryfrom from eap_account where lower(id) = lower(@id)");
            if (!(original is string))
            {
                state = "The account set " + account.AccountNum + " was not made by a carry-forward.";
                return false;
            }
            BackService.DropDatabase(account.DsName);
            session.addParamenter("@id", account.AccountID.ToString());
            session.executeNonQuery("delete from eap_account where lower(id) = lower(@id)");
            session.addParamenter("@original", original);
            session.executeNonQuery("update eap_account set state = '0' where id = @original");
            state = "";
            return true;
        }

        public void PeroidCarryForward(AccountStruct original, PeriodDTO originalPeriod, AccountStruct created, PeriodDTO newPeriod, out string state,
            bool withDetail, bool withSale, bool withStock, bool backup, string backPath, WindowsIdentity identity, string hostAndPort)
        {
            try
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("@id", originalPeriod.CAccID ?? "");
                DataTable rows = session.findDataTable("select id, datasource, versiontype from eap_account where id = @id");
                if (rows.Rows.Count == 0)
                    throw new ArgumentException("No account set has the id " + originalPeriod.CAccID + ".");
                string newNum = created.AccountNum.ToString("000");
                session.addParamenter("@code", newNum);
                if (session.getCount("eap_account", "ltrim(code, '0') = ltrim(@code, '0')") > 0)
                    throw new ArgumentException("The account set " + newNum + " exists already.");
                if (newPeriod == null)
                    throw new ArgumentException("The account set has no period after " + originalPeriod.CurrentYear + "." + originalPeriod.CurrentPeriod + ".");
                string dsName = (string)rows.Rows[0]["datasource"];

                Progress("Backing up account set " + original.AccountNum + " (" + dsName + ")");
                string name = original.AccountNum.ToString("000") + original.AccountName + DateTime.Now.ToString("yyyyMMddHHmmss");
                string folder = backup ? backPath : Path.GetTempPath();
                IBack back = new BackService();
                back.BackupDatabaseWithImpersonation(dsName, Path.Combine(folder, name), name);
                if (backup)
                    back.InsertBackup(dsName, DateTime.Now, original.AccountName, name, backPath, "carry-forward");

                string newDsName = new AccountManager().GetNewDsName(newNum);
                Progress("Making account set " + newNum + " (" + newDsName + ") from " + originalPeriod.CurrentYear + "." + originalPeriod.CurrentPeriod);
                back.RestoreDatabaseForRestoration(newDsName, Path.Combine(folder, name), name);
                if (!backup)
                    File.Delete(Path.Combine(folder, name) + ".zip");
                DBSession data = DBSessionFactory.getDBSession(newDsName);
                data.addParamenter("@y", originalPeriod.CurrentYear);
                data.addParamenter("@p", originalPeriod.CurrentPeriod);
                data.executeNonQuery("delete from sm_period where currentyear * 100 + currentperiod <= @y * 100 + @p");

                session.addParamenter("@id", Guid.NewGuid().ToString());
                session.addParamenter("@code", newNum);
                session.addParamenter("@name", created.AccountName);
                session.addParamenter("@ds", newDsName);
                session.addParamenter("@type", rows.Rows[0]["versiontype"]);
                session.addParamenter("@version", created.VersionNum ?? "");
                session.addParamenter("@original", rows.Rows[0]["id"]);
                session.executeNonQuery("insert into eap_account (id, code, name, datasource, versiontype, versionno, carryfrom) values (@id, @code, @name, @ds, @type, @version, @original)");
                session.addParamenter("@original", rows.Rows[0]["id"]);
                session.executeNonQuery("update eap_account set state = '1' where id = @original");
                PeroidCarryForwardService.state = new CarryForwardStateInf { Message = "Account set " + newNum + " begins at " + newPeriod.CurrentYear + "." + newPeriod.CurrentPeriod.ToString("00"), Success = true };
            }
            catch (Exception e)
            {
                PeroidCarryForwardService.state = new CarryForwardStateInf { Message = e.Message, OccurException = true };
            }
            state = PeroidCarryForwardService.state.Message;
        }

        private static void Progress(string message)
        {
            state = new CarryForwardStateInf { Message = message };
        }
    }
}
