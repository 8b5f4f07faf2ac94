// Stand-in for the platform's form-report formula engine (implements Ufida.T.EAP.FormReport.Interface.IReportFormulaEngine): AnalyseFormula
// splits a cell formula such as QM("1001",,年,月)+QC("1002",,年,月) into its calls, one dictionary a call: call text -> its arguments
// (quotes taken off), then the function name, then the call text. A call left open (no closing bracket) is refused: FormatException.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public class ReportFormulaEngine : IReportFormulaEngine
    {
        /// <summary>Arithmetic (+ - * / and brackets) through DataTable.Compute; the text itself where it is no expression.</summary>
        public string CalculateFormula(string formula)
        {
            try
            {
                return System.Convert.ToString(new System.Data.DataTable().Compute(formula, ""), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (System.Exception)
            {
                return formula;
            }
        }

        /// <summary>Computes a sheet of the template: the cells of its formula XML (sheet, formula elements by type, cell elements with
        /// row, col and formulatext) get the values of their function calls, computed by the project's report functions (098
        /// ReportFormulaBP.Invoke) for the keywords, then the arithmetic between them. The cells of the kinds the pages fill in themselves
        /// (043: date, getreportdata, assistformula, assist; 047: flagcelldata, flagkeywordsdata, flaegassistformula), and those with a call
        /// left open, keep their formula text. The XML comes back in lower case, as the pages read it.</summary>
        public string CalculateReport(System.Guid templateId, List<ReportKeyWordsDataDTO> keyWords, int sheet, ref Dictionary<string, string> formulaValues)
        {
            ReportTemplateFormulasDTO formulas = new TemplateService().GetTemplateFormulasByID(templateId).Find(f => f.Sheet == sheet);
            if (formulas == null || string.IsNullOrEmpty(formulas.FormulaText))
                return "";
            XElement root = XElement.Parse(formulas.FormulaText);
            var cells = new Dictionary<XElement, List<Dictionary<string, string[]>>>();
            var calls = new Dictionary<string, string[]>();
            foreach (XElement cell in root.Descendants().Where(e => Is(e, "cell")))
            {
                string text = Attribute(cell, "formulatext");
                string type = cell.Parent == null ? "" : Attribute(cell.Parent, "type");
                cell.Value = text;
                if (new[] { "date", "getreportdata", "assistformula", "assist", "flagcelldata", "flagkeywordsdata", "flaegassistformula" }.Contains(type.ToLower()))
                    continue;
                try { cells.Add(cell, AnalyseFormula(text)); }
                catch (System.FormatException) { continue; } // a call left open: the cell keeps its text
                foreach (KeyValuePair<string, string[]> call in cells[cell].SelectMany(c => c))
                    calls[call.Key] = (string[])call.Value.Clone(); // a copy: 098 writes its merged account list into the arrays it is given
            }
            Dictionary<string, string> values = calls.Count == 0 ? new Dictionary<string, string>()
                : (Dictionary<string, string>)FormulaBP().GetType().GetMethod("Invoke").Invoke(FormulaBP(), new object[] { calls, keyWords ?? new List<ReportKeyWordsDataDTO>() });
            if (formulaValues == null)
                formulaValues = new Dictionary<string, string>();
            foreach (KeyValuePair<XElement, List<Dictionary<string, string[]>>> cell in cells)
            {
                string expression = cell.Key.Value;
                foreach (KeyValuePair<string, string[]> call in cell.Value.SelectMany(c => c).OrderByDescending(c => c.Key.Length))
                {
                    string value = Value(values, call.Key, call.Value[0]);
                    formulaValues[call.Key] = value;
                    expression = expression.Replace(call.Key, value.StartsWith("-") ? "(" + value + ")" : value);
                }
                cell.Key.Value = CalculateFormula(expression);
            }
            return root.ToString(SaveOptions.DisableFormatting).ToLower();
        }

        /// <summary>A call's value among those 098 gives: under the call's text; else, for a call naming several accounts (which 098
        /// answers one value an account, under the call's text with the account in place of the list), the sum of its accounts'
        /// values; 0 where there is none.</summary>
        private static string Value(Dictionary<string, string> values, string call, string accounts)
        {
            string value;
            if (values.TryGetValue(call, out value) && value.Length > 0)
                return value;
            decimal sum = 0, amount;
            int at = call.IndexOf(accounts);
            foreach (string account in at < 0 ? new string[0] : accounts.Split(','))
                if (values.TryGetValue(call.Substring(0, at) + account + call.Substring(at + accounts.Length), out value)
                    && decimal.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out amount))
                    sum += amount;
            return sum.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private static bool Is(XElement element, string name)
        {
            return string.Equals(element.Name.LocalName, name, System.StringComparison.OrdinalIgnoreCase);
        }

        private static string Attribute(XElement element, string name)
        {
            XAttribute found = element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, System.StringComparison.OrdinalIgnoreCase));
            return found == null ? "" : found.Value;
        }

        /// <summary>The project's report functions (098 Ufida.T.TUFO.BP.ReportFormulaBP, in the assemblies beside the program).</summary>
        internal static object FormulaBP()
        {
            return System.Activator.CreateInstance(System.Type.GetType("Ufida.T.TUFO.BP.ReportFormulaBP, Ufida.T.TUFO.BP", true));
        }

        public List<Dictionary<string, string[]>> AnalyseFormula(string formula)
        {
            var result = new List<Dictionary<string, string[]>>();
            int i = 0;
            while (i < formula.Length)
            {
                if (!char.IsLetter(formula[i]))
                {
                    i++;
                    continue;
                }
                int start = i;
                while (i < formula.Length && char.IsLetterOrDigit(formula[i]))
                    i++;
                if (i >= formula.Length || formula[i] != '(')
                    continue;
                string name = formula.Substring(start, i - start);
                var args = new List<string>();
                var arg = new StringBuilder();
                bool quoted = false;
                for (i++; i < formula.Length && (quoted || formula[i] != ')'); i++)
                {
                    char c = formula[i];
                    if (c == '"')
                        quoted = !quoted;
                    else if (c == ',' && !quoted)
                    {
                        args.Add(arg.ToString().Trim());
                        arg.Clear();
                    }
                    else
                        arg.Append(c);
                }
                if (i >= formula.Length)
                    throw new System.FormatException("The call " + formula.Substring(start) + " is not closed.");
                args.Add(arg.ToString().Trim());
                string call = formula.Substring(start, i + 1 - start);
                args.Add(name);
                args.Add(call);
                result.Add(new Dictionary<string, string[]> { { call, args.ToArray() } });
                i++;
            }
            return result;
        }
    }
}
