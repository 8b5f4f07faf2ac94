// Stand-in for the print module's page script helper (Ufida.T.EAP.Print.Controller.PrintHelper): the script blocks the designer page
// writes: the template's identity for the client, and the Cell operations to run once the control has loaded.
using System.Web;

namespace Ufida.T.EAP.Print.Controller
{
    public static class PrintHelper
    {
        /// <summary>The system parameters a voucher template can print (rows of eap_printsysparameter of kind 'voucher').</summary>
        public static System.Collections.Generic.IList<Ufida.T.EAP.Print.DTO.SysPrintParameter> SysParameters { get { return Parameters("voucher"); } }

        /// <summary>Those a report template prints besides (kind 'report').</summary>
        public static System.Collections.Generic.IList<Ufida.T.EAP.Print.DTO.SysPrintParameter> ReportSysParameters { get { return Parameters("report"); } }

        private static System.Collections.Generic.List<Ufida.T.EAP.Print.DTO.SysPrintParameter> Parameters(string kind)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@kind", kind);
            var list = new System.Collections.Generic.List<Ufida.T.EAP.Print.DTO.SysPrintParameter>();
            foreach (System.Data.DataRow row in session.findDataTable("select name, title from eap_printsysparameter where kind = @kind order by sortno").Rows)
                list.Add(new Ufida.T.EAP.Print.DTO.SysPrintParameter { Name = row["name"] as string, Title = row["title"] as string });
            return list;
        }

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
