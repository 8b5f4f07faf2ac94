// Stand-in for the platform's report model helper of a page (Ufida.T.BAP.Web.Report.TReportHelper): the report's
// parameters, kind and footer switches, and the model-building events.
using System.Collections.Generic;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.Web.Report
{
    public class TReportHelper
    {
        /// <summary>Builds the report model: the hooked pages change columns and groups first.</summary>
        public void Render()
        {
        }
        public bool AutoMatrix { get; set; }
        public bool IsSort { get; set; }
        public TReportHelper()
        {
            ReportParameters = new List<ReportParameter>();
            Instance = new TReportHelperEvents();
        }

        public List<ReportParameter> ReportParameters { get; set; }
        public Ufida.T.EAP.ReportModel.ReportType ReportType { get; set; }
        public bool UseSum { get; set; }
        public bool HasFooter { get; set; }
        public TReportHelperEvents Instance { get; set; }

        public void AddParameterDefinition(string name, object defaultValue, TDataType dataType)
        {
            ReportParameters.Add(new ReportParameter(name, defaultValue == null ? null : defaultValue.ToString()) { DataType = dataType });
        }
    }
}
