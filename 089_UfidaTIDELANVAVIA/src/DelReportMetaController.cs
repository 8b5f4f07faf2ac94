/*
 * Exposes one AjaxPro method on the client object named in ClientObject. It passes a menu code to
 * IReportSolutionService.DelReportMetaByMenuCode and returns that service's integer result
 * unchanged.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Web.Base.Attribute;
using AjaxPro;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.DelReportMeta")]
    public class DelReportMetaController
    {
        [AjaxMethod()]
        public int DelReportMetaByMenuCode(string menuCode)
        {
            IReportSolutionService service = ServiceFactory.getService(typeof(IReportSolutionService)) as IReportSolutionService;
            return service.DelReportMetaByMenuCode(menuCode);
        }
    }
}
