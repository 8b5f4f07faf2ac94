// Stand-in for the platform's check before a page opens: the page's functions are taken as locks through IMutex (refused with a
// MutexException while another session holds a function they exclude). No other precondition of the platform is known here.
using System.Web;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Mutex.Interface;

namespace Ufida.T.BAP.Base.PagePreCondition.Interface
{
    public class PagePreConditionService : IPagePreConditionService
    {
        public void Validate(string requestUrl, string menuCode, string[] functionCodes)
        {
            if (functionCodes == null || functionCodes.Length == 0)
                return;
            int query = requestUrl.LastIndexOf('?');
            string taskId = query < 0 ? null : HttpUtility.ParseQueryString(requestUrl.Substring(query))["taskid"];
            ServiceFactory.getService<IMutex>().ApplyFunctions(functionCodes, requestUrl, taskId);
        }
    }
}
