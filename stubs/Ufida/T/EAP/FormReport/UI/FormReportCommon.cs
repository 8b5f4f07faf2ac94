// Stand-in for the form-report pages' shared logic (Ufida.T.EAP.FormReport.UI.FormReportCommon): the name a report gets from its
// keyword values (year, month, department ...), joined by "-"; what the Cell control gives of a template's or a report's sheet is kept
// in the form-report store (Interface.TemplateService, ReportService).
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
                foreach (System.Xml.Linq.XElement cell in System.Xml.Linq.XElement.Parse(xml).Descendants().Where(e => string.Equals(e.Name.LocalName, "cell", System.StringComparison.OrdinalIgnoreCase)))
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

        /// <summary>Keeps the cell formulas (formula XML) of a sheet of the template, as read from the Cell control, with its size.</summary>
        public bool UpdateTemplateFormula(string templateId, string formulas, int cols, int rows, int curSheet, string updateId)
        {
            var template = new Interface.TemplateService();
            template.CreateTemplateFormulas(new List<ReportTemplateFormulasDTO> { new ReportTemplateFormulasDTO { TemplateID = templateId, Sheet = curSheet, SheetName = "", FormulaText = formulas, UpdateID = updateId } });
            return UpdateTemplateModel(templateId, null, cols, rows, curSheet, updateId);
        }

        /// <summary>Keeps the size and, when given, the cell styles (models) of a sheet of the template.</summary>
        public bool UpdateTemplateModel(string templateId, string models, int cols, int rows, int curSheet, string updateId)
        {
            ReportTemplateModelDTO model = new Interface.TemplateService().GetTemplateModelByID(new System.Guid(templateId)).Find(m => m.Sheet == curSheet)
                ?? new ReportTemplateModelDTO { TemplateID = templateId, Sheet = curSheet, SheetName = "" };
            model.Rows = rows;
            model.Cols = cols;
            model.TemplateStyle = models ?? model.TemplateStyle;
            model.UpdateID = updateId;
            Dal.DBSession session = Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@id", templateId.ToLower());
            session.addParamenter("@sheet", curSheet);
            session.executeNonQuery("delete from eap_reporttemplatemodel where lower(templateid) = @id and sheet = @sheet");
            Interface.FormReportStore.Insert("eap_reporttemplatemodel", model);
            return true;
        }

        /// <summary>Keeps what the Cell control gives of a sheet of the template: result[0] its formula XML, result[1] its cell styles.</summary>
        public bool UpdateAll(string templateId, object[] result, int cols, int rows, int curSheet, string updateId)
        {
            return UpdateTemplateFormula(templateId, System.Convert.ToString(result[0]), cols, rows, curSheet, updateId)
                && UpdateTemplateModel(templateId, result.Length > 1 ? System.Convert.ToString(result[1]) : null, cols, rows, curSheet, updateId);
        }

        /// <summary>Keeps the data of a sheet of the report (report-data XML), as read from the Cell control, and marks it changed.</summary>
        public bool UpdateReportData(string reportId, object dataSource, int cols, int rows, int curSheet, string sheetName, string updateId)
        {
            var reports = new Interface.ReportService();
            ReportBasicDTO report = reports.GetReportBasicByID(new System.Guid(reportId));
            if (report.ReportID.Length == 0)
                return false;
            Dal.DBSession session = Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@id", reportId.ToLower());
            session.addParamenter("@sheet", curSheet);
            session.addParamenter("@updateid", updateId);
            session.executeNonQuery("delete from eap_reportdata where lower(reportid) = @id and sheet = @sheet; update eap_reportformat set updateid = @updateid where lower(reportid) = @id");
            Interface.FormReportStore.Insert("eap_reportdata", new ReportDataDTO { ReportID = report.ReportID, TemplateId = report.TemplateId, ReportData = System.Convert.ToString(dataSource),
                TemplateChanged = TemplateChangeFlagDTO.ReportContentChanged, Rows = rows, Cols = cols, UpdateID = updateId, Sheet = curSheet, SheetName = sheetName });
            return true;
        }
    }
}
