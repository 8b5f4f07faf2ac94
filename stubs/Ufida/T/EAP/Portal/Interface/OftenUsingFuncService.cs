// Stand-in for the platform's often-used functions service: the signed-in user's functions (eap_oftenusingfunc) with their menu rows.
using System.Web;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.Portal.Interface
{
    public class OftenUsingFuncService : IOftenUsingFunc
    {
        public UFTable GetOftenUsingFuncByUser()
        {
            var user = (UserInfo)HttpContext.Current.Session["UserInfo"];
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@userid", user.UserID);
            return new UFTable(session.findDataTable("select m.name as \"Name\", m.code as \"Code\", m.requesturl as \"RequestUrl\""
                + " from eap_oftenusingfunc f join eap_menu m on m.code = f.code where f.userid = @userid order by f.sortno"));
        }
    }
}
