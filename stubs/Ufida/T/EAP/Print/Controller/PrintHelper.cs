// Stand-in for the print module's page script helper (Ufida.T.EAP.Print.Controller.PrintHelper): the script blocks the designer page
// writes: the template's identity for the client, and the Cell operations to run once the control has loaded.
using System.Web;

namespace Ufida.T.EAP.Print.Controller
{
    public static class PrintHelper
    {
        public static string getPrintInfoScript(string templateId, string voucherName, int templateType, string type)
        {
            return "<script type='text/javascript'>var _templateid='" + HttpUtility.JavaScriptStringEncode(templateId) + "';var _vouchername='" + HttpUtility.JavaScriptStringEncode(voucherName)
                + "';var _templateType=" + templateType + ";var _ttype='" + HttpUtility.JavaScriptStringEncode(type) + "';</script>";
        }

        public static string getCellOperateScript(string cellScript)
        {
            return "<script type='text/javascript'>function CellOperate(cell){\n" + cellScript + "}</script>";
        }

        /// <summary>The site's address path with the path given appended.</summary>
        public static string GetAppUrlPath(string path)
        {
            return HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/') + "/" + path;
        }
    }
}
