// Part of the stand-in for the platform's report runtime (Ufida.T.BAP.Base.Report): the service of a report that only the report
// metadata defines (a template the metadata IDE made, eap_reporttemplate, with its solution and related entities) and no part's
// factory holds: the detail template's own query over the report's solution.
using Ufida.T.BAP.BusinessApplication.Report.Detail;

namespace Ufida.T.BAP.Base.Report
{
    public class MetadataReportQuery : DetailReportTemplateBase, IReportQuery
    {
        /// <summary>The service of the report, or null when the metadata holds no template of that name.</summary>
        public static IReportQuery Of(string reportName)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("name", reportName ?? string.Empty);
            return session.findValue("select 1 from eap_reporttemplate where lower(name) = lower(@name)") == null ? null : new MetadataReportQuery();
        }
    }
}
