// Stand-in for the platform's account upgrade service (implements Ufida.T.SM.Upgrade.Interface.IUpgrade): an account set is a row of
// eap_account (datasource, versiontype = edition, versionno); the product's upgrade scripts are not to be had, so an upgrade checks the
// account set and the upgrade rule, stamps the installed version on the account set when both hold, and reports what it found in the
// state of the last upgrade.
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.Upgrade.LANVAVIA;

namespace Ufida.T.SM.Upgrade.Interface
{
    public class UpgradeService : IUpgrade
    {
        private static UpgradeProcessState lastState;

        public ProductUpgradeInfo GetProductInfo(string dsName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("ds", dsName ?? "");
            DataTable rows = session.findDataTable("select versiontype, versionno from eap_account where datasource = @ds");
            if (rows.Rows.Count == 0)
                return new ProductUpgradeInfo();
            return new ProductUpgradeInfo
            {
                LowEndProduct = UpgradeAdvisor.GetProduct(rows.Rows[0]["versiontype"] as string),
                LowEndVersion = new TongVersion(rows.Rows[0]["versionno"] as string)
            };
        }

        public void Upgrade(UpgradeContext context)
        {
            var state = new UpgradeProcessState();
            string message = "";
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("ds", context.CurrentAccDB ?? "");
            if (session.getCount("eap_account", "datasource = @ds") == 0)
                state.ErrorMessages.Add("No account set uses the database " + context.CurrentAccDB + ".");
            else if (!UpgradeAdvisor.CheckCanUpgrade(context.UpgradeInfo, ref message))
                state.ErrorMessages.Add(message);
            else
            {
                session.addParamenter("ds", context.CurrentAccDB);
                session.addParamenter("version", context.UpgradeInfo.HighEndVersion.ToString());
                session.executeNonQuery("update eap_account set versionno = @version where datasource = @ds");
            }
            lastState = state;
        }

        public UpgradeProcessState GetUpgradeState()
        {
            return lastState;
        }
    }
}
