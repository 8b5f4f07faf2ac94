// Stand-in for the platform's report chart page (Ufida.T.BAP.Web.Report.TReportChartView): the chart view of a report, which the
// report page opens over the report it ran (Open). Drawing the chart is the renderer's work: the page shows the rows it draws.
using System.Web.UI;

namespace Ufida.T.BAP.Web.Report
{
    public class TReportChartView : Page
    {
        /// <summary>The chart's table: the report's rows as they come (the chart draws their columns).</summary>
        public System.Data.DataTable ConvertDataTableToChartTable(System.Data.DataTable table)
        {
            return table;
        }
        public TReportControllerContext Context { get; set; }

        public Ufida.T.BAP.Base.Report.ReportQueryResult QueryResult { get; set; }

        /// <summary>The rows the chart draws; the host reads them from the report's work table.</summary>
        public virtual System.Data.DataTable GetChartData()
        {
            return null;
        }

        protected virtual void AddDelegateMethodToReportHelper()
        {
        }

        protected virtual void AddAndSetReportParameterDefine()
        {
        }

        /// <summary>Opens the view over the report a page ran (its context and the rows' answer): the chart's parameters and model hooks,
        /// then the rows it draws (null: the report's own rows).</summary>
        public System.Data.DataTable Open(TReportControllerContext context, Ufida.T.BAP.Base.Report.ReportQueryResult queryResult)
        {
            Context = context;
            QueryResult = queryResult;
            AddAndSetReportParameterDefine();
            AddDelegateMethodToReportHelper();
            return GetChartData();
        }
    }
}
