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

        /// <summary>A cell of a sheet (row, column), its formula and its kind (type).</summary>
        public class DataItem
        {
            public string R { get; set; }
            public string C { get; set; }
            public string F { get; set; }
            public string T { get; set; }
        }

        /// <summary>The kind of the report as shown in the lists (FormReport resource "ReportFlag" + flag, the flag where there is none).</summary>
        public static string ReportTypeName(ReportFlagDTO flag)
        {
            object text = null;
            try { text = System.Web.HttpContext.GetGlobalResourceObject("FormReport", "ReportFlag" + flag); } catch (System.Exception) { }
            return text == null ? flag.ToString() : text.ToString();
        }

        /// <summary>The ids of a ';'-separated list, without blanks and repeats.</summary>
        public static List<string> DealId(string ids)
        {
            return (ids ?? "").Split(';').Select(i => i.Trim()).Where(i => i.Length > 0).Distinct(System.StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>A sheet's cells (rows x cols of the table) as the report-data XML: &lt;Sheet no rows cols&gt;&lt;Cell row col&gt;value&lt;/Cell&gt;.</summary>
        public string CreateFormReportXml(System.Data.DataTable table, int sheet, int rows, int cols)
        {
            var root = new System.Xml.Linq.XElement("Sheet", new System.Xml.Linq.XAttribute("no", sheet), new System.Xml.Linq.XAttribute("rows", rows), new System.Xml.Linq.XAttribute("cols", cols));
            for (int r = 0; r < table.Rows.Count && r < rows; r++)
                for (int c = 0; c < table.Columns.Count && c < cols; c++)
                    if (table.Rows[r][c] != System.DBNull.Value)
                        root.Add(new System.Xml.Linq.XElement("Cell", new System.Xml.Linq.XAttribute("row", r), new System.Xml.Linq.XAttribute("col", c), table.Rows[r][c]));
            return root.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }

        /// <summary>A sheet's report-data XML (Cell elements with row and col) as JSON: [{"r":row,"c":col,"v":text}, ...]; formulas too when withFormula.</summary>
        public static string CreateReportJson(string xml, bool withFormula)
        {
            var cells = new List<Dictionary<string, object>>();
            if (!string.IsNullOrEmpty(xml))
                foreach (System.Xml.Linq.XElement cell in System.Xml.Linq.XElement.Parse(xml).Descendants("Cell"))
                {
                    var item = new Dictionary<string, object> { { "r", (int)cell.Attribute("row") }, { "c", (int)cell.Attribute("col") }, { "v", cell.Value } };
                    if (withFormula && cell.Attribute("formula") != null)
                        item["f"] = (string)cell.Attribute("formula");
                    cells.Add(item);
                }
            return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(cells);
        }

        /// <summary>The stored report-data XML in the form CreateReportJson reads (the same Sheet/Cell form here): checked and returned.</summary>
        public static string ConvertFormReportXml(string xml)
        {
            return string.IsNullOrEmpty(xml) ? xml : System.Xml.Linq.XElement.Parse(xml).ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }

        /// <summary>The account's company name (account option CompanyName), empty when not set.</summary>
        public static string GetCompanyName()
        {
            return Ufida.T.SM.AccountOption.Interface.AccountOptionService.Read("SM", "CompanyName") ?? "";
        }

        /// <summary>Saving a template's formulas or cell styles read from the Cell control: the form-report module's store is not stood in.</summary>
        public bool UpdateTemplateFormula(string templateId, string formulas, int cols, int rows, int curSheet, string updateId)
        {
            throw new System.NotSupportedException("The form-report template store is not part of the stand-in.");
        }

        public bool UpdateTemplateModel(string templateId, string models, int cols, int rows, int curSheet, string updateId)
        {
            throw new System.NotSupportedException("The form-report template store is not part of the stand-in.");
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
