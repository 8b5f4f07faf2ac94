// Stand-in for the platform's ajax answer of a controller (Ufida.T.BAP.Web.Base.AjaxAction.ResponseData): the data the script gets back and the rows an action failed for.
namespace Ufida.T.BAP.Web.Base.AjaxAction
{
    public class ResponseData
    {
        public System.Collections.Generic.List<string> Script { get; } = new System.Collections.Generic.List<string>();
        public object Data { get; set; }
        /// <summary>The messages of the rows a list action failed for.</summary>
        public System.Collections.Generic.List<ListMessageInfo> Message { get; set; }
    }
}
