// Stand-in for the platform's portal settings service: the account's desktop style (the option DesktopStyle of eap_accinformation),
// the menus the signed-in user may see (kept in the session by SetMenuPurviewItem) and the user's visit history (eap_history).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.EAP.Portal.Interface
{
    public class PortalSetService : IPortalSet
    {
        private const int HistorySize = 10;

        public DataTable GetSystemIsShow()
        {
            return DBSessionFactory.getDBSession().findDataTable("select name, value from eap_accinformation where name = 'DesktopStyle'");
        }

        public void UpdateAccInformation(int value)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@value", value.ToString());
            session.executeNonQuery("update eap_accinformation set value = @value where name = 'DesktopStyle'");
        }

        public void SetMenuPurviewItem()
        {
            var user = CurrentUser;
            DataTable menus = ServiceFactory.getService<IUserService>().GetUserMenu(user.UserID, AccountCharacterEnum.PERSONNAMECHAR).DataTable;
            HttpContext.Current.Session["MenuPurview"] = new HashSet<string>(menus.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["Code"])), StringComparer.OrdinalIgnoreCase);
        }

        public bool CheckMenuVisibilityByCode(string code)
        {
            if (HttpContext.Current.Session["MenuPurview"] == null)
                SetMenuPurviewItem();
            return ((HashSet<string>)HttpContext.Current.Session["MenuPurview"]).Contains(code);
        }

        public bool InsertHistory(string code, string text, string url)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@userid", CurrentUser.UserID);
            session.addParamenter("@code", code);
            session.addParamenter("@name", text);
            session.addParamenter("@url", url);
            session.addParamenter("@visittime", DateTime.Now);
            return session.executeNonQuery("delete from eap_history where userid = @userid and code = @code;"
                + " insert into eap_history (userid, code, name, url, visittime) values (@userid, @code, @name, @url, @visittime)") > 0;
        }

        public DataSet GetHistoryTable()
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@userid", CurrentUser.UserID);
            DataTable table = session.findDataTable("select url as \"Url\", name as \"Name\", code as \"Code\" from eap_history where userid = @userid"
                + " order by visittime desc limit " + HistorySize);
            var set = new DataSet();
            set.Tables.Add(table);
            return set;
        }

        private static UserInfo CurrentUser
        {
            get { return (UserInfo)HttpContext.Current.Session["UserInfo"]; }
        }
    }
}
