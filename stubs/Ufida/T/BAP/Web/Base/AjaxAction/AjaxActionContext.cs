// Stand-in for the platform's ajax call of a controller (Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionContext): the posted values and the answer.
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.Base.AjaxAction
{
    public class AjaxActionContext
    {
        public AjaxActionContext()
        {
            RequestData = new Dictionary<string, object>();
            ResponseData = new ResponseData();
        }

        public Dictionary<string, object> RequestData { get; set; }
        public ResponseData ResponseData { get; set; }
        /// <summary>The messages of the rows an action on a list failed for.</summary>
        public List<ListMessageInfo> Message { get; } = new List<ListMessageInfo>();
    }
}
