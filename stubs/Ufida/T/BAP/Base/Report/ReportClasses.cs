// Part of the stand-in for the platform's report runtime (Ufida.T.BAP.Base.Report): how the report page and the drill-down
// service find a report's classes by its name. The name after its module prefix ("SA_SaleOrderSumRpt" -> SaleOrderSumRpt,
// "ST_ExpiredRpt" -> ExpiredRpt or ExpiredRptController) is a class's name, compared without case; a class in the module's
// namespace (".SA.") comes before others of that name.
using System;
using System.Linq;
using Ufida.T.EAP.Aop;

namespace Ufida.T.BAP.Base.Report
{
    public static class ReportClasses
    {
        /// <summary>The class of the report's name that the condition accepts, or null.</summary>
        public static Type Find(string reportName, Func<Type, bool> accepts)
        {
            if (string.IsNullOrEmpty(reportName))
                return null;
            int cut = reportName.IndexOf('_');
            string name = reportName.Substring(cut + 1), module = "." + reportName.Substring(0, Math.Max(cut, 0)) + ".";
            return ServiceFactory.Classes()
                .Where(t => (string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(t.Name, name + "Controller", StringComparison.OrdinalIgnoreCase)) && accepts(t))
                .OrderBy(t => (t.Namespace + ".").IndexOf(module, StringComparison.OrdinalIgnoreCase) >= 0 ? 0 : 1).FirstOrDefault();
        }

        /// <summary>The factory that runs the report: the IReportQuery of the part that holds the report's class; null when no part holds it.</summary>
        public static IReportQuery FindFactory(string reportName)
        {
            Type factory = null;
            Find(reportName, t => t.GetMethod("Execute", new[] { typeof(ReportQueryContext) }) != null
                && (factory = ServiceFactory.Classes().FirstOrDefault(f => f.Assembly == t.Assembly && typeof(IReportQuery).IsAssignableFrom(f))) != null);
            return factory == null ? null : (IReportQuery)Activator.CreateInstance(factory);
        }
    }
}
