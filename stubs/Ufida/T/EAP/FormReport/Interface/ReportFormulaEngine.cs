// Stand-in for the platform's form-report formula engine (implements Ufida.T.EAP.FormReport.Interface.IReportFormulaEngine): AnalyseFormula
// splits a cell formula such as QM("1001",,年,月)+QC("1002",,年,月) into its calls, one dictionary a call: call text -> its arguments
// (quotes taken off), then the function name, then the call text.
using System.Collections.Generic;
using System.Text;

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

        /// <summary>Computing a whole sheet needs the template store of the form-report module, which is not stood in.</summary>
        public string CalculateReport(System.Guid templateId, List<Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDataDTO> keyWords, int sheet, ref Dictionary<string, string> formulaValues)
        {
            throw new System.NotSupportedException("The form-report template store is not part of the stand-in.");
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
                args.Add(arg.ToString().Trim());
                string call = formula.Substring(start, System.Math.Min(i + 1, formula.Length) - start);
                args.Add(name);
                args.Add(call);
                result.Add(new Dictionary<string, string[]> { { call, args.ToArray() } });
                i++;
            }
            return result;
        }
    }
}
