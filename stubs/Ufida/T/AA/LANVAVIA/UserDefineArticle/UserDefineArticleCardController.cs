// Stand-in for the platform's card of a user-defined archive (Ufida.T.AA.LANVAVIA.UserDefineArticle.UserDefineArticleCardController):
// an archive card whose archive class (ClassDTO) is named by the query string's "classId".
using Ufida.T.AA.Interface.UserDefineArticle;
using Ufida.T.BAP.Web.BaseInfo.Card;

namespace Ufida.T.AA.LANVAVIA.UserDefineArticle
{
    public class UserDefineArticleCardController : BaseInfoCardController<IUserDefineArticleService, Ufida.T.EAP.Domains.DTO>
    {
        /// <summary>The class of the archive: its id from the query string, else none.</summary>
        public Ufida.T.EAP.Domains.DTO ClassDTO
        {
            get
            {
                string id = GetQueryString("classId");
                return string.IsNullOrEmpty(id) ? null : new Ufida.T.EAP.Domains.DTO { ID = id };
            }
        }

        protected virtual string PageTitle
        {
            get { return ""; }
        }
    }
}
