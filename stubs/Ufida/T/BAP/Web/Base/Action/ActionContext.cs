// Stand-in for the platform's postback action of a controller (Ufida.T.BAP.Web.Base.Action.ActionContext): its name and the posted values.
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.Base.Action
{
    public class ActionContext
    {
        public ActionContext()
        {
            RequestData = new Dictionary<string, object>();
        }

        public string Action { get; set; }
        public Dictionary<string, object> RequestData { get; set; }
    }
}
