// Stand-in for the form-report pages' shared logic (Ufida.T.EAP.FormReport.UI.FormReportCommon): the name a report gets from its
// keyword values (year, month, department ...), joined by "-".
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.UI
{
    public class FormReportCommon
    {
        public static string CreateKeyReportName(List<ReportKeyWordsDataDTO> keyList)
        {
            return string.Join("-", keyList.Where(k => !string.IsNullOrEmpty(k.KeyValue)).Select(k => k.KeyValue));
        }

        /// <summary>Saving a template's cells read from the Cell control: the form-report module's store is not stood in.</summary>
        public bool UpdateAll(string templateId, object[] result, int cols, int rows, int curSheet, string updateId)
        {
            throw new System.NotSupportedException("The form-report template store is not part of the stand-in.");
        }

        /// <summary>Saving a report's cells read from the Cell control: the form-report module's store is not stood in.</summary>
        public bool UpdateReportData(string reportId, object dataSource, int cols, int rows, int curSheet, string sheetName, string updateId)
        {
            throw new System.NotSupportedException("The form-report report store is not part of the stand-in.");
        }
    }
}
