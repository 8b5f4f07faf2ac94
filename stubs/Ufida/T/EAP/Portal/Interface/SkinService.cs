// Stand-in for the platform's skin service: the signed-in user's skin (column Skin), from eap_user; no row when the user chose none.
using System.Web;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.Portal.Interface
{
    public class SkinService : ISkin
    {
        public UFTable GetUserSkin()
        {
            var user = (UserInfo)HttpContext.Current.Session["UserInfo"];
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", user.UserID);
            return new UFTable(session.findDataTable("select skin as \"Skin\" from eap_user where id = @id and skin is not null"));
        }
    }
}
