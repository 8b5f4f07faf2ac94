// Stand-in for the platform's report model builder instance (Ufida.T.BAP.Web.Report.TReportHelperEvents): the events a page hooks
// to change columns before the model is built, raised by the builder with the report's columns.
using System.Collections.Generic;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.Web.Report
{
    public class TReportHelperEvents
    {
        public List<Ufida.T.EAP.Report.DTO.ReportDataItem> TableHeader_UserDef = new List<Ufida.T.EAP.Report.DTO.ReportDataItem>();
        public List<Ufida.T.EAP.Report.DTO.ReportDataItem> TableFooter_UserDef = new List<Ufida.T.EAP.Report.DTO.ReportDataItem>();
        public event ChangeExpressionForGroup onChangeExpressionForGroup;
        public event ChangeGroupInfosAfterGetGroupInfo onChangeGroupInfosAfterGetGroupInfo;
        public event ChangeColumnInfoBeforeModelBuilded onChangeColumnInfoBeforeModelBuilded;
        public event ChangeColumnInfoOrGroupInfoBeforeConExp onChangeColumnInfoOrGroupInfoBeforeConExp;

        /// <summary>What the model builder does before it builds: lets the hooked pages change the columns and groups.</summary>
        public void BeforeModelBuilded(IList<GroupColumnInfo> groups, IList<ReportTableColumnInfo> columns)
        {
            if (onChangeColumnInfoBeforeModelBuilded != null)
                onChangeColumnInfoBeforeModelBuilded(columns);
            if (onChangeColumnInfoOrGroupInfoBeforeConExp != null)
                onChangeColumnInfoOrGroupInfoBeforeConExp(groups, columns);
        }
    }
}
