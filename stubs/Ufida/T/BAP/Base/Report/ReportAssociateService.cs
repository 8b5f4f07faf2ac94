// Stand-in for the platform's drill-down service (the IReportAssociate that the report runtime serves): the source report named
// in the request (ReportName) tells, through its own ExecuteAssociate, which detail rows the clicked row stands for.
using System;

namespace Ufida.T.BAP.Base.Report
{
    public class ReportAssociateService : IReportAssociate
    {
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            Type report = ReportClasses.Find(c.ReportName, t => typeof(IReportAssociate).IsAssignableFrom(t) && t != typeof(ReportAssociateService));
            if (report == null)
                throw new ArgumentException("No report answers the drill-down from " + c.ReportName);
            return ((IReportAssociate)Activator.CreateInstance(report)).ExecuteAssociate(c);
        }
    }
}
