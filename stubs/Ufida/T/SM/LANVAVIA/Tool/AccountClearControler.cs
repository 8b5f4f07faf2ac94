// Stand-in for the platform's cache and account clearing page base (Ufida.T.SM.LANVAVIA.Tool.AccountClearControler): it clears the
// caches the web server keeps (the memory caches, the service host's caches) and, for the account set the query names
// (?account=<number>), its options cache, its signed-in sessions (eap_useronline) and the function locks held in it
// (eap_usefunctionlog); the page says what was cleared.
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using Ufida.T.EAP.Dal;

namespace Ufida.T.SM.LANVAVIA.Tool
{
    public class AccountClearControler : System.Web.UI.Page
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Ufida.T.EAP.VCache.CacheManager.ClearAll();
            ((Ufida.T.SM.VersionControl.Interface.LANVAVIA.IServerRefresh)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.SM.VersionControl.Interface.LANVAVIA.IServerRefresh))).ClearCache();
            string message = "The caches are cleared.";
            string number = Request.QueryString["account"];
            if (!string.IsNullOrEmpty(number))
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("@num", number.TrimStart('0'));
                DataTable rows = session.findDataTable("select id, datasource from eap_account where ltrim(code, '0') = @num");
                if (rows.Rows.Count == 0)
                    message += " No account set has the number " + number + ".";
                else
                {
                    string id = (string)rows.Rows[0]["id"];
                    ((Ufida.T.SM.AccountOption.Interface.IAccountOptionService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)))
                        .ClearAccountInfoCache(rows.Rows[0]["datasource"] as string);
                    session.addParamenter("@id", id);
                    int users = session.executeNonQuery("delete from eap_useronline where accountid = @id");
                    session.addParamenter("@id", id);
                    int locks = session.executeNonQuery("delete from eap_usefunctionlog where acaa_num = @id");
                    message += " Account set " + number + ": " + users + " sessions signed out, " + locks + " function locks released.";
                }
            }
            Form.Controls.Add(new Label { Text = HttpUtility.HtmlEncode(message) });
        }
    }
}
