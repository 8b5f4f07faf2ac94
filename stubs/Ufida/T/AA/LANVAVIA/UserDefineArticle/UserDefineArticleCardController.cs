// Stand-in for the platform's card of a user-defined archive (Ufida.T.AA.LANVAVIA.UserDefineArticle.UserDefineArticleCardController):
// an archive card whose archive class (ClassDTO) is named by the query string's "classId". The archive's DTO type is named by
// "DTOName" (the ajax call's data, else the query string), and the card's entries are made, read, saved and deleted by name
// through the user-defined archive service; a posted "dto" fills an entry of that type.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Ufida.T.AA.Interface.UserDefineArticle;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.BaseInfo.Card;

namespace Ufida.T.AA.LANVAVIA.UserDefineArticle
{
    public class UserDefineArticleCardController : BaseInfoCardController<IUserDefineArticleService, Ufida.T.EAP.Domains.DTO>
    {
        private string dtoName;

        /// <summary>The class of the archive: its id from the query string, else none.</summary>
        public Ufida.T.EAP.Domains.DTO ClassDTO
        {
            get
            {
                string id = GetQueryString("classId");
                return string.IsNullOrEmpty(id) ? null : new Ufida.T.EAP.Domains.DTO { ID = id };
            }
        }

        /// <summary>The name of the archive's DTO type.</summary>
        public string DTOName
        {
            get { return dtoName ?? GetQueryString("DTOName"); }
        }

        protected virtual string PageTitle
        {
            get { return ""; }
        }

        public override ResponseData ExecuteAjaxActionInternal(string action, Dictionary<string, object> data)
        {
            if (data != null && data.ContainsKey("DTOName"))
                dtoName = System.Convert.ToString(data["DTOName"]);
            if (data != null && data.ContainsKey("dto") && data["dto"] is JObject)
            {
                Ufida.T.EAP.Domains.DTO dto = CurrentService.GetInstance(DTOName);
                Newtonsoft.Json.JsonConvert.PopulateObject(data["dto"].ToString(), dto);
                data["dto"] = dto;
            }
            return base.ExecuteAjaxActionInternal(action, data);
        }

        public override Ufida.T.EAP.Domains.DTO GetInstance(object args)
        {
            return CurrentService.GetInstance(DTOName);
        }

        public override Ufida.T.EAP.Domains.DTO FindById(object id)
        {
            return CurrentService.GetInstanceById(DTOName, id);
        }

        public override void Create(Ufida.T.EAP.Domains.DTO dto)
        {
            CurrentService.Save(DTOName, dto);
        }

        public override void Update(Ufida.T.EAP.Domains.DTO dto)
        {
            CurrentService.Save(DTOName, dto);
        }

        public override void Delete(Ufida.T.EAP.Domains.DTO dto)
        {
            CurrentService.Delete(DTOName, dto);
        }
    }
}
