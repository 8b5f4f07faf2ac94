// Stand-in for the form-report report service (implements IReportInterface and IReportFormulaValue of Ufida.T.EAP.FormReport.Interface):
// a report is a template's data for keyword values (year, month, department ...): its basic row (eap_reportbasic), the data of each
// sheet (eap_reportdata: <Sheet><Cell row col>value</Cell></Sheet>, rows and columns from 1 as the Cell control counts them), its Cell
// file (eap_reportformat), its keyword values (eap_reportkeywordsdata, through IKeyWords) and the values its formulas gave
// (eap_reportformulavalue).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Ufida.T.EAP.FormReport.DTO;
using static Ufida.T.EAP.FormReport.Interface.FormReportStore;

namespace Ufida.T.EAP.FormReport.Interface
{
    public class ReportService : IReportInterface, IReportFormulaValue
    {
        private const string Basic = "select * from eap_reportbasic";
        private const string Order = " order by createdate, reportname";
        private const string OfReport = " where lower(reportid) = @p0";
        private static readonly string[] Tables = { "eap_reportbasic", "eap_reportdata", "eap_reportformat" };

        /// <summary>Whether a report of the template has all these keyword values.</summary>
        public bool HasSameReport(string templateId, List<ReportKeyWordsDataDTO> keyList)
        {
            return WithKeys("lower(templateid) = lower(@p0)", templateId ?? "", keyList).Count > 0;
        }

        private static List<ReportBasicDTO> WithKeys(string where, string value, List<ReportKeyWordsDataDTO> keyList)
        {
            return Rows<ReportBasicDTO>(Basic + " b where " + where + " and not exists (select 1 from unnest(@p1, @p2) k(keyname, keyvalue) where not exists"
                + " (select 1 from eap_reportkeywordsdata d where lower(d.id) = lower(b.reportid) and d.keyname = k.keyname and coalesce(d.keyvalue, '') = k.keyvalue))" + Order,
                value, keyList.Select(k => k.KeyName).ToArray(), keyList.Select(k => k.KeyValue ?? "").ToArray());
        }

        /// <summary>The query of the ids of the reports that have all these keyword values (for GetReportBasicByWhere).</summary>
        public string CreateKeyQuery(Dictionary<string, ReportKeyWordsDataDTO> keyList)
        {
            return string.Join(" intersect ", keyList.Values.Select(k => "select id from eap_reportkeywordsdata where keyname = '" + Quote(k.KeyName)
                + "' and coalesce(keyvalue, '') = '" + Quote(k.KeyValue) + "'"));
        }

        private static string Quote(string text)
        {
            return (text ?? "").Replace("'", "''");
        }

        /// <summary>The reports that meet the condition on the report row and whose id the keyword query gives (either may be empty).</summary>
        public List<ReportBasicDTO> GetReportBasicByWhere(string reportFilter, string keyWhere, ReportSubSysDTO subSys)
        {
            return Rows<ReportBasicDTO>(Basic + " where 1=1" + (string.IsNullOrEmpty(reportFilter) ? "" : " and (" + reportFilter + ")")
                + (string.IsNullOrEmpty(keyWhere) ? "" : " and reportid in (" + keyWhere + ")") + Order);
        }

        public ReportBasicDTO GetReportBasicByID(Guid reportId)
        {
            return First<ReportBasicDTO>(Basic + OfReport, reportId.ToString());
        }

        public bool CreateReport(ReportBasicDTO basic, ReportFormatDTO format, List<ReportDataDTO> dataList, List<ReportKeyWordsDataDTO> keyList, ReportFlagDTO flag)
        {
            basic.ReportFlag = flag;
            Insert("eap_reportbasic", basic);
            string id = basic.ReportID;
            format.ReportID = id;
            Insert("eap_reportformat", format);
            foreach (ReportDataDTO data in dataList)
            {
                data.ReportID = id;
                Insert("eap_reportdata", data);
            }
            keyList.ForEach(k => k.ID = id);
            var keyWords = new KeyWordsService();
            keyWords.DelReportKeyWords(new Guid(id));
            return keyWords.CreateReportKeyValue(keyList);
        }

        /// <summary>The report's rows, data, Cell file and keyword values replaced by these.</summary>
        public bool UpdateReport(ReportBasicDTO basic, ReportFormatDTO format, List<ReportDataDTO> dataList, List<ReportKeyWordsDataDTO> keyList)
        {
            foreach (string table in Tables)
                Exec("delete from " + table + OfReport, basic.ReportID.ToLower());
            return CreateReport(basic, format, dataList, keyList, basic.ReportFlag);
        }

        public List<ReportBasicDTO> GetReportBasicByTemplateID(Guid templateId)
        {
            return Rows<ReportBasicDTO>(Basic + " where lower(templateid) = @p0" + Order, templateId.ToString());
        }

        private const string OfType = " where lower(typeid) = @p0 or lower(templateid) in (select lower(templateid) from eap_reporttemplatebasic where lower(typeid) = @p0)";

        /// <summary>The reports of the type's templates.</summary>
        public List<ReportBasicDTO> GetReportBasicByTypeID(Guid typeId)
        {
            return Rows<ReportBasicDTO>(Basic + OfType + Order, typeId.ToString());
        }

        public List<ReportBasicDTO> GetReportBasicByTypeID(Guid typeId, int page, int pageSize, out int pageCount, ReportSubSysDTO subSys)
        {
            List<ReportBasicDTO> all = GetReportBasicByTypeID(typeId);
            pageCount = (all.Count + pageSize - 1) / pageSize;
            return all.Skip((page - 1) * pageSize).Take(pageSize).ToList();
        }

        public List<ReportBasicDTO> GetReportBasicBySubSys(ReportSubSysDTO subSys)
        {
            return Rows<ReportBasicDTO>(Basic + " where lower(subsysid) = lower(@p0)" + Order, subSys.ToString());
        }

        public List<ReportBasicDTO> GetReportBasicByIds(string[] reportIds)
        {
            return Rows<ReportBasicDTO>(Basic + " where lower(reportid) = any(@p0)" + Order, (object)reportIds.Select(i => i.ToLower()).ToArray());
        }

        /// <summary>The reports' data summed cell by cell, a table a sheet (row and column as in the data); a cell that is no number
        /// keeps the first text found.</summary>
        public Dictionary<int, DataTable> SumReportData(string[] reportIds)
        {
            var sums = new Dictionary<int, DataTable>();
            foreach (ReportDataDTO data in Rows<ReportDataDTO>("select * from eap_reportdata where lower(reportid) = any(@p0) order by sheet", (object)reportIds.Select(i => i.ToLower()).ToArray()))
            {
                DataTable table;
                if (!sums.TryGetValue(data.Sheet, out table))
                    sums.Add(data.Sheet, table = new DataTable());
                foreach (XElement cell in Cells(data.ReportData))
                {
                    int row = (int)cell.Attribute("row"), col = (int)cell.Attribute("col");
                    while (table.Columns.Count <= col)
                        table.Columns.Add();
                    while (table.Rows.Count <= row)
                        table.Rows.Add(table.NewRow());
                    decimal sum, value;
                    string old = table.Rows[row][col] as string;
                    if (decimal.TryParse(cell.Value, out value) && (old == null || decimal.TryParse(old, out sum)))
                        table.Rows[row][col] = ((old == null ? 0 : decimal.Parse(old)) + value).ToString();
                    else if (string.IsNullOrEmpty(old))
                        table.Rows[row][col] = cell.Value;
                }
            }
            return sums;
        }

        private static IEnumerable<XElement> Cells(string xml)
        {
            return string.IsNullOrEmpty(xml) ? Enumerable.Empty<XElement>()
                : XElement.Parse(xml).DescendantsAndSelf().Where(e => string.Equals(e.Name.LocalName, "cell", StringComparison.OrdinalIgnoreCase));
        }

        public bool DelReportByID(Guid reportId)
        {
            new KeyWordsService().DelReportKeyWords(reportId);
            return Tables.Select(t => Exec("delete from " + t + OfReport, reportId.ToString())).ToList()[0] > 0;
        }

        public ReportFormatDTO GetReportFormatByID(Guid reportId)
        {
            return First<ReportFormatDTO>("select * from eap_reportformat" + OfReport, reportId.ToString());
        }

        public List<ReportDataDTO> GetReportDataByID(Guid reportId)
        {
            return Rows<ReportDataDTO>("select * from eap_reportdata" + OfReport + " order by sheet", reportId.ToString());
        }

        /// <summary>GETDATA names a report and a company but no cell of it, so there is no single value to give.</summary>
        public string GetReportDataByCode(string reportCode, string comCode)
        {
            return "";
        }

        /// <summary>The cell (such as C5) of the first sheet of the report of the template with that code for the year, month and company.</summary>
        public string GetReportDataByTemplateCode(string reportCode, string year, string month, string cell, string comCode)
        {
            return WithKeys("templateid in (select templateid from eap_reporttemplatebasic where code = @p0)", reportCode,
                new List<ReportKeyWordsDataDTO> { Key("KeyYear", year), Key("KeyMonth", month), Key("KeyDeptName", comCode) })
                .Select(r => CellValue(r.ReportID, cell)).DefaultIfEmpty("").First();
        }

        private static ReportKeyWordsDataDTO Key(string name, string value)
        {
            return new ReportKeyWordsDataDTO { KeyName = name, KeyValue = value };
        }

        /// <summary>The text of a cell named as in a formula (column letters, row number) in the report's first sheet; "" where empty.</summary>
        private string CellValue(string reportId, string name)
        {
            Match match = Regex.Match(name ?? "", "^([A-Za-z]+)([0-9]+)$");
            if (!match.Success)
                return "";
            int col = match.Groups[1].Value.ToUpper().Aggregate(0, (n, c) => n * 26 + c - 'A' + 1), row = int.Parse(match.Groups[2].Value);
            XElement found = GetReportDataByID(new Guid(reportId)).Take(1).SelectMany(d => Cells(d.ReportData))
                .FirstOrDefault(c => (int)c.Attribute("row") == row && (int)c.Attribute("col") == col);
            return found == null ? "" : found.Value;
        }

        /// <summary>The messages of the template's check formulas (such as C5=C6+C7) that the report's first sheet fails.</summary>
        public List<string> CheckReportData(Guid reportId)
        {
            var failed = new List<string>();
            ReportBasicDTO report = GetReportBasicByID(reportId);
            Guid templateId;
            if (!Guid.TryParse(report.TemplateId, out templateId))
                return failed;
            foreach (ReportFormulaCheckDTO check in new TemplateService().GetReportCheckFormula(templateId))
            {
                string expression = Regex.Replace(check.Formulas, "[A-Za-z]+[0-9]+", m =>
                {
                    decimal value;
                    return decimal.TryParse(CellValue(report.ReportID, m.Value), out value) ? value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "0";
                });
                object result;
                try { result = new DataTable().Compute(expression, ""); }
                catch (Exception) { result = false; }
                if (!true.Equals(result))
                    failed.Add(check.ErrDescript);
            }
            return failed;
        }

        public bool DelReportFormulaValueByReportId(Guid reportId)
        {
            Exec("delete from eap_reportformulavalue" + OfReport, reportId.ToString());
            return true;
        }

        public bool UpdateReportFormulaValue(string reportId, string templateId, string formulaValueXml, int sheet)
        {
            Exec("delete from eap_reportformulavalue" + OfReport + " and sheet = @p1", (reportId ?? "").ToLower(), sheet);
            return Exec("insert into eap_reportformulavalue (reportid, templateid, sheet, formulavaluexml) values (@p0, @p1, @p2, @p3)", reportId, templateId, sheet, formulaValueXml) > 0;
        }
    }
}
