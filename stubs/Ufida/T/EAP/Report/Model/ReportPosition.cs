// Stand-in for the platform's places of a carried item on a report (Ufida.T.EAP.Report.Model.ReportPosition).
namespace Ufida.T.EAP.Report.Model
{
    public enum ReportPosition
    {
        Header = 0, Footer = 1
    }
}
