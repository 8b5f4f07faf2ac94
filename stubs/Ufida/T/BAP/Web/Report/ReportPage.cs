// Stand-in for the platform's report page (the page behind BAPView/ReportBasic.aspx and BAPView/ReportWithSimpleSearch.aspx):
// it takes ReportName and the drill-down's link parameters, finds the report's page controller and the factory that runs it
// (ReportClasses; a report only the metadata defines runs as MetadataReportQuery), runs the controller's steps with the report's context (ReportWithSimpleSearch.Execute), and shows the search
// panel of the report's plan as the report's search dialog sets its filters, the header items, the rows (a column's display formula worked out) with their drill-down links, a total row and the footer items. A search
// posted from the panel becomes the user's current plan of the report's search. A report whose view set names a chart view links to
// it (View=Chart): the page runs the report and opens the view over it, and shows the view's parameters and the rows it draws.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base.Util;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.ReportModel;
using UrlInfo = Ufida.T.BAP.Web.Util.UrlInfo;

namespace Ufida.T.BAP.Web.Report
{
    public class ReportPage : Page
    {
        protected PlaceHolder report;

        /// <summary>The controller that ran the report.</summary>
        public ReportWithSimpleSearch Controller { get; private set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            string reportName = Request.QueryString["ReportName"];
            IReportQuery factory = ReportClasses.FindFactory(reportName) ?? MetadataReportQuery.Of(reportName);
            if (factory == null)
            {
                Response.StatusCode = 404;
                Response.Write("No report is named " + Encode(reportName));
                Response.Flush();
                Response.SuppressContent = true;
                Context.ApplicationInstance.CompleteRequest();
                return;
            }
            Type controllerType = ReportClasses.Find(reportName, t => typeof(ReportWithSimpleSearch).IsAssignableFrom(t)) ?? typeof(ReportBasic);
            Controller = (ReportWithSimpleSearch)Activator.CreateInstance(controllerType, true);
            Controller.UIPage = this;

            var context = new TReportControllerContext { ReportName = reportName, UserID = Convert.ToString(LoginInfoHelper.GetUserID()) };
            context.QueryString.Add(Request.QueryString);
            context.ReportSolution = TReportControler.GetReportSolutionFromName(reportName, context.UserID);
            context.SearchName = context.ReportSolution.SearchName ?? reportName;
            string source = Request.QueryString["SourceReportName"];
            ReportSearchType searchType = ReportSearchType.QuickSearch;
            if (!string.IsNullOrEmpty(source))
            {
                context.CtxState["IsReportAssociate"] = true;
                searchType = Enum.TryParse(Request.QueryString["ReportSearchType"], true, out searchType) ? searchType : ReportSearchType.Associate;
                context.SearchPlanInfo = LinkPlan(source, context.UserID);
            }
            if (Request.Form["__SEARCH"] != null)
                Search(context);
            SearchStyle style;
            Controller.CurrentSearchStyle = Enum.TryParse(Request.Params["SearchStyle"], true, out style) ? style : SearchStyle.Simple;

            try
            {
                Controller.Execute(context, factory, searchType);
            }
            catch (Exception error) when (!(error is System.Threading.ThreadAbortException))
            {
                // a report that cannot run with the plan's values (one left empty) says why above its search panel, where they are changed
                report.Controls.Add(new LiteralControl("<h2>" + Encode(reportName) + "</h2>" + SearchPanel(Controller.SearchManager, SearchDialog(Controller.Context))));
                ClientScript.RegisterStartupScript(GetType(), "error", "TalertOnServer('" + HttpUtility.JavaScriptStringEncode(error.Message) + "',5);", true);
                return;
            }
            Type chart = View(reportName, typeof(TReportChartView));
            if (chart != null && Request.QueryString["View"] == "Chart")
                ShowChart((TReportChartView)Activator.CreateInstance(chart, true));
            else
                Show(chart != null);
        }

        /// <summary>The plan a drill-down runs with: the source report's current plan, and the row's values the link names ("Alias.Column=value"),
        /// each an item of the SQL.</summary>
        private SearchPlanInfo LinkPlan(string source, string userId)
        {
            ReportSolution sourceSolution = TReportControler.GetReportSolutionFromName(source, userId);
            var plan = new SearchPlanInfo { Name = sourceSolution.SearchName ?? source };
            foreach (SearchPlanItem item in sourceSolution.SearchPlanInfo.SearchPlanItems)
                if (!string.IsNullOrEmpty(item.BeginValue) || !string.IsNullOrEmpty(item.EndValue))
                    plan.SearchPlanItems.Add(item);
            foreach (string key in Request.QueryString.AllKeys)
                if (key != null && key.Contains(".") && !key.StartsWith("["))
                {
                    plan.SearchPlanItems.RemoveAll(i => string.Equals(i.FieldName, key, StringComparison.OrdinalIgnoreCase));
                    plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = key, BeginValue = Request.QueryString[key], BeginText = Request.QueryString[key], Selected = true,
                        SearchItem = new SearchItem { Name = key, FieldName = key, FieldTitle = key, CtrlInfo = new SearchItemCtrlInfo { CanSQL = true } } });
                }
            return plan;
        }

        /// <summary>The panel's values ("sp:" and the field, ":end" for the end of a range) become the user's current plan of the search; a field
        /// left empty is an empty value, as the panel posts it, and a check box left clear is 0.</summary>
        private void Search(TReportControllerContext context)
        {
            SearchPlanInfo plan = context.SearchService.GetCurrentSearchPlan(context.SearchName, SearchStyle.Report, context.UserID);
            foreach (SearchPlanItem item in plan.SearchPlanItems)
            {
                bool box = item.SearchItem != null && item.SearchItem.CtrlInfo != null && item.SearchItem.CtrlInfo.ControlType == ControlType.CheckBox;
                item.BeginValue = item.BeginText = Posted("sp:" + item.FieldName) ?? (box ? "0" : "");
                item.EndValue = item.EndText = Posted("sp:" + item.FieldName + ":end") ?? "";
                item.Selected = item.BeginValue != "" || item.EndValue != "";
            }
            context.SearchService.SetCurrentSearchPlan(context.SearchName, SearchStyle.Report, plan, context.UserID);
            context.QueryString["IsSearched"] = "1";
            context.CtxState["IsReportSearchClicked"] = true;
        }

        private string Posted(string name)
        {
            string value = Request.Form[name];
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private void Show(bool chart)
        {
            TReportControllerContext context = Controller.Context;
            report.Controls.Add(new LiteralControl("<h2>" + Encode(context.ReportName) + "</h2>"));
            if (chart)
                report.Controls.Add(new LiteralControl("<a id=\"chartView\" href=\"" + Encode(Request.Path + "?ReportName=" + HttpUtility.UrlEncode(context.ReportName) + "&View=Chart") + "\">图表</a>"));
            Controller.SearchControl.Controls.Add(new LiteralControl(SearchPanel(Controller.SearchManager, SearchDialog(context))));
            report.Controls.Add(Controller.SearchControl);
            var html = new StringBuilder();
            foreach (var item in context.ReportHelper.Instance.TableHeader_UserDef)
                html.Append("<div class=\"header\">" + Encode(item.ShowedName) + ": " + Encode(item.ShowedValue) + "</div>");
            List<ReportTableColumnInfo> columns = Controller.ReportColumns.Where(c => Shown(context, c)).ToList();
            DataTable rows = Controller.ReportData;
            html.Append("<table id=\"reportTable\" border=\"1\"><tr>");
            foreach (ReportTableColumnInfo column in columns)
                html.Append("<th>" + Encode(column.Title ?? column.FieldName) + "</th>");
            html.Append("</tr>");
            var totals = new decimal?[columns.Count];
            DataRow[] all = rows.Rows.Cast<DataRow>().ToArray();
            foreach (DataRow row in all)
            {
                html.Append("<tr>");
                for (int i = 0; i < columns.Count; i++)
                {
                    object value;
                    if (!Evaluate(columns[i].OutputValue, all, row, new[] { row }, out value))
                        value = ValueOf(row, columns[i].FieldName);
                    if (Summed(context, columns[i]) && value is IConvertible && value != DBNull.Value && !(value is string))
                        totals[i] = (totals[i] ?? 0m) + Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    string text = Format(value, columns[i].Format), link = string.IsNullOrEmpty(columns[i].Linkurl) ? null : Link(row, columns[i]);
                    html.Append("<td>" + (link == null ? text : "<a href=\"" + Encode(link) + "\">" + text + "</a>") + "</td>");
                }
                html.Append("</tr>");
            }
            object foot;
            for (int i = 0; i < columns.Count; i++)
                if (totals[i] != null && Evaluate(columns[i].FootOutputValue, all, all[0], all, out foot))
                    totals[i] = foot is IConvertible && !(foot is string) ? Convert.ToDecimal(foot, CultureInfo.InvariantCulture) : (decimal?)null;
            if (totals.Any(t => t != null))
            {
                html.Append("<tr class=\"total\">");
                for (int i = 0; i < columns.Count; i++)
                    html.Append("<td>" + (totals[i] != null ? Format(totals[i], columns[i].Format) : i == 0 ? "合计" : "") + "</td>");
                html.Append("</tr>");
            }
            html.Append("</table>");
            foreach (var item in context.ReportHelper.Instance.TableFooter_UserDef)
                html.Append("<div class=\"footer\">" + Encode(item.ShowedName) + ": " + Encode(item.ShowedValue) + "</div>");
            report.Controls.Add(new LiteralControl(html.ToString()));
        }

        /// <summary>The chart view over the report the page ran: the parameters it adds, and the rows it draws (the report's own where it
        /// gives none) as a table of their columns.</summary>
        private void ShowChart(TReportChartView chart)
        {
            int before = Controller.Context.ReportHelper.ReportParameters.Count;
            DataTable rows = chart.Open(Controller.Context, Controller.QueryResult) ?? Controller.ReportData;
            var html = new StringBuilder("<h2>" + Encode(Controller.Context.ReportName) + "</h2>");
            foreach (ReportParameter parameter in Controller.Context.ReportHelper.ReportParameters.Skip(before))
                html.Append("<div class=\"parameter\">" + Encode(parameter.Name) + ": " + Encode(Convert.ToString(parameter.DefaultValue, CultureInfo.InvariantCulture)) + "</div>");
            html.Append("<table id=\"chartTable\" border=\"1\"><tr>");
            foreach (DataColumn column in rows.Columns)
                html.Append("<th>" + Encode(column.ColumnName) + "</th>");
            html.Append("</tr>");
            foreach (DataRow row in rows.Rows)
                html.Append("<tr>" + string.Concat(row.ItemArray.Select(value => "<td>" + Format(value, null) + "</td>")) + "</tr>");
            report.Controls.Add(new LiteralControl(html.Append("</table>").ToString()));
        }

        /// <summary>The class of a view of the report's that the view set named after it names (eap_viewset: the rows of the name), of the
        /// kind given; null when none does.</summary>
        private static Type View(string name, Type kind)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("name", name);
            var names = session.findDataTable("select viewcontroller from eap_viewset where name = @name").Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
            return Ufida.T.EAP.Aop.ServiceFactory.Classes().FirstOrDefault(t => names.Contains(t.FullName) && kind.IsAssignableFrom(t));
        }

        /// <summary>The report's search dialog (the class named after the report with "Search", else the one the view set of the report's
        /// search names: eap_viewset, the row named after the search), run over the page's search; null when the report has none.</summary>
        private TReportSearchViewBase SearchDialog(TReportControllerContext context)
        {
            Type type = ReportClasses.Find(context.ReportName + "Search", t => typeof(TReportSearchViewBase).IsAssignableFrom(t))
                ?? View(context.SearchName, typeof(TReportSearchViewBase));
            if (type == null)
                return null;
            var dialog = (TReportSearchViewBase)Activator.CreateInstance(type, true);
            dialog.Personalize(Controller.SearchManager, new TReportSearchControllerContext { ReportName = context.ReportName, SearchName = context.SearchName, UserID = context.UserID });
            return dialog;
        }

        /// <summary>The search's filters, each with its title and value (and the end of a range) as the dialog leaves them (hidden,
        /// read-only, its client handlers), and the search button.</summary>
        private static string SearchPanel(SearchManager search, TReportSearchViewBase dialog)
        {
            var html = new StringBuilder("<div id=\"searchPanel\">");
            foreach (FilterControl filter in search.SearchControl.FilterControls)
            {
                SearchPlanItem item = filter.PlanItem;
                if (!filter.Visible || (filter.BeginControl != null && !filter.BeginControl.Visible))
                    continue;
                string title = item.SearchItem == null ? item.FieldName : item.SearchItem.FieldTitle ?? item.FieldName;
                html.Append("<label>" + Encode(title) + " " + Input("sp:" + item.FieldName, filter.BeginControl, item.BeginValue, true));
                if (filter.EndControl != null)
                    html.Append(" - " + Input("sp:" + item.FieldName + ":end", filter.EndControl, item.EndValue, false));
                html.Append("</label> ");
            }
            bool enabled = dialog == null || (dialog.SearchButton.Enabled && dialog.SearchButton.Visible && dialog.BtnPanel.Enabled);
            return html.Append("<input type=\"submit\" name=\"__SEARCH\" value=\"查询\"" + (enabled ? "" : " disabled=\"disabled\"") + " /></div>").ToString();
        }

        /// <summary>A filter's input: its editor's value (a check box as a box), read-only as the editor is, with the editor's client handlers
        /// and the condition on the rows its reference offers; a reference box given enumeration items offers them and an empty choice; given no item it stays a text box.</summary>
        private static string Input(string name, Control editor, string value, bool begin)
        {
            var edit = editor as Ufida.T.EAP.WebControls.EditControl;
            var text = editor as TextBox;
            var box = editor as CheckBox;
            var web = editor as System.Web.UI.WebControls.WebControl;
            if (begin && edit != null && edit.Value != null)
                value = Convert.ToString(edit.Value, CultureInfo.InvariantCulture);
            if (begin && text != null)
                value = text.Text;
            bool readOnly = (edit != null && edit.ReadOnly) || (text != null && text.ReadOnly) || (web != null && !web.Enabled);
            var combo = editor as Ufida.T.EAP.WebControls.RefComboBox;
            if (combo != null && combo.EnumItems != null && combo.EnumItems.Count > 0 && !readOnly)
                return "<select name=\"" + Encode(name) + "\"><option value=\"\"></option>" + string.Concat(combo.EnumItems.Select(i => "<option value=\"" + Encode(i.Id) + "\""
                    + (string.Equals(i.Id, value, StringComparison.OrdinalIgnoreCase) ? " selected=\"selected\"" : "") + ">" + Encode(i.Name) + "</option>")) + "</select>";
            var html = new StringBuilder("<input name=\"" + Encode(name) + "\"");
            html.Append(box != null ? " type=\"checkbox\" value=\"1\"" + (box.Checked ? " checked=\"checked\"" : "") : " value=\"" + Encode(value) + "\"");
            if (readOnly)
                html.Append(box != null ? " disabled=\"disabled\"" : " readonly=\"readonly\"");
            if (edit != null)
                foreach (var setting in new[] { new[] { "onRefChanged", edit.OnRefChanged }, new[] { "refWhere", edit.RefWhere } }.Where(a => !string.IsNullOrEmpty(a[1])))
                    html.Append(" " + setting[0] + "=\"" + Encode(setting[1]) + "\"");
            if (web != null)
                foreach (string key in web.Attributes.Keys)
                    html.Append(" " + Encode(key) + "=\"" + Encode(web.Attributes[key]) + "\"");
            return html.Append(" />").ToString();
        }

        /// <summary>Whether the column shows: as the page set it for the user or the solution, else as the solution keeps it.</summary>
        private static bool Shown(TReportControllerContext context, ReportTableColumnInfo column)
        {
            Dictionary<string, bool> set;
            bool shown;
            if (context.ReportService.UserColumns.TryGetValue(context.ReportName + "|" + context.UserID, out set) && set.TryGetValue(column.FieldName, out shown))
                return shown;
            if (context.ReportSolution.ID != null && context.ReportService.SolutionColumns.TryGetValue(context.ReportSolution.ID, out set) && set.TryGetValue(column.FieldName, out shown))
                return shown;
            return column.Display;
        }

        /// <summary>Whether the total row sums the column: as the page set it for the user, else as the solution keeps it.</summary>
        private static bool Summed(TReportControllerContext context, ReportTableColumnInfo column)
        {
            Dictionary<string, bool> set;
            bool summed;
            if (context.ReportService.UserTotalSums.TryGetValue(context.ReportName + "|" + context.UserID, out set) && set.TryGetValue(column.FieldName, out summed))
                return summed;
            return column.TotalSum || column.CanSum == AggregateType.Sum;
        }

        /// <summary>The row's value of a column: the field's name after its alias, or with its alias ("Alias_Column") where two
        /// columns share that name.</summary>
        private static object ValueOf(DataRow row, string fieldName)
        {
            string name = fieldName.Replace('.', '_');
            if (!row.Table.Columns.Contains(name))
                name = fieldName.Substring(fieldName.LastIndexOf('.') + 1);
            return row.Table.Columns.Contains(name) ? row[name] : null;
        }

        /// <summary>
        /// A column's display formula ("=" then the expression, as the report model writes it) worked out as the platform's viewer does:
        /// Fields!X.Value is the row's field X, Parameters!X.Value the report's parameter X; IIF, CDbl/CDec, Round, arithmetic and
        /// comparisons; RunningValue(x,Sum,Nothing) down the rows to this one, RunningValue(x,Sum,"A,B") down those of them in this row's
        /// group (the rows whose fields A and B are this row's); sum, max and CountRows() over the rows in scope (the row
        /// itself in a cell, all rows in the total row). False when there is no formula or it uses what a flat table has not (a group's
        /// Level): the column then shows its field.
        /// </summary>
        private bool Evaluate(string formula, DataRow[] rows, DataRow row, DataRow[] scope, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(formula) || !formula.StartsWith("="))
                return false;
            string text = Regex.Replace(formula.Substring(1), "\"((?:[^\"]|\"\")*)\"|\\b(Fields|Parameters)!(\\w+)\\.Value\\b|\\bNothing\\b", m => m.Groups[1].Success
                ? "'" + m.Groups[1].Value.Replace("\"\"", "\"").Replace("'", "\\'") + "'" : m.Groups[2].Success ? "[" + m.Groups[2].Value.ToLowerInvariant() + "!" + m.Groups[3].Value + "]" : "null",
                RegexOptions.IgnoreCase);
            var expression = new NCalc.Expression(text, CultureInfo.InvariantCulture)
            {
                Options = NCalc.ExpressionOptions.DecimalAsDefault | NCalc.ExpressionOptions.AllowNullParameter | NCalc.ExpressionOptions.IgnoreCaseAtBuiltInFunctions
            };
            expression.EvaluateParameter += (name, args) => args.Result = name.StartsWith("fields!") ? Convert.IsDBNull(ValueOf(row, name.Substring(7))) ? null : ValueOf(row, name.Substring(7))
                : !name.StartsWith("parameters!") ? null // Nothing
                : Controller.Context.ReportHelper.ReportParameters.Where(p => string.Equals(p.Name, name.Substring(11), StringComparison.OrdinalIgnoreCase)).Select(p => Number(p.DefaultValue)).FirstOrDefault();
            expression.EvaluateFunction += (name, args) =>
            {
                DataRow current = row;
                Func<IEnumerable<DataRow>, IEnumerable<decimal?>> each = over => over.Select(r => { row = r; return (decimal?)Number(args.Parameters.Evaluate(0)); }).ToList();
                switch (name.ToLowerInvariant())
                {
                    case "iif":
                        args.Result = Convert.ToBoolean(args.Parameters.Evaluate(0)) ? args.Parameters.Evaluate(1) : args.Parameters.Evaluate(2);
                        break;
                    case "cdbl":
                    case "cdec":
                        args.Result = Number(args.Parameters.Evaluate(0)) ?? 0m;
                        break;
                    case "sum":
                        args.Result = each(scope).Sum(v => v ?? 0m);
                        break;
                    case "max":
                        args.Result = each(scope).Max();
                        break;
                    case "runningvalue":
                        string[] group = Convert.ToString(args.Parameters.Count > 2 ? args.Parameters.Evaluate(2) : null).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        args.Result = each(rows.Take(Array.IndexOf(rows, current) + 1).Where(r => group.All(f => Equals(ValueOf(r, f.Trim()), ValueOf(current, f.Trim()))))).Sum(v => v ?? 0m);
                        break;
                    case "countrows":
                        args.Result = scope.Length;
                        break;
                }
                row = current;
            };
            try
            {
                value = Number(expression.Evaluate());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>A value as a number where it is one (a parameter keeps its value as text); null for none.</summary>
        private static object Number(object value)
        {
            decimal number;
            if (value == null || value == DBNull.Value)
                return null;
            if (value is string)
                return decimal.TryParse((string)value, NumberStyles.Number, CultureInfo.InvariantCulture, out number) ? number : value;
            return value is IConvertible && !(value is bool) && !(value is DateTime) ? Convert.ToDecimal(value, CultureInfo.InvariantCulture) : value;
        }

        private static string Format(object value, string format)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            if (value is decimal || value is double || value is float)
                return Convert.ToDecimal(value).ToString(string.IsNullOrEmpty(format) ? "0.00" : format, CultureInfo.InvariantCulture);
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd");
            return Encode(value.ToString());
        }

        /// <summary>
        /// The row's link: the column's link expression ("=" then quoted texts and Fields!Name.Value joined by &amp;, as the report
        /// model writes them) over the row, handed to the page's drill-down hook (its IBeforeAssociate, else its own BeforeAssociate, else
        /// SetBeforeAssociateSpecialInfo)
        /// with the voucher type or menu the link names and the column's title; null when the hook refuses the row.
        /// </summary>
        private string Link(DataRow row, ReportTableColumnInfo column)
        {
            string url = column.Linkurl;
            if (url.StartsWith("="))
                url = string.Concat(Regex.Matches(url.Substring(1), "\"((?:[^\"]|\"\")*)\"|Fields!(\\w+)\\.Value").Cast<Match>()
                    .Select(m => m.Groups[1].Success ? m.Groups[1].Value.Replace("\"\"", "\"") : Convert.ToString(ValueOf(row, m.Groups[2].Value), CultureInfo.InvariantCulture)));
            var info = new UrlInfo(url);
            string code = info.QueryString["VoucherTypeCode"] ?? info.QueryString["mId"];
            try
            {
                MethodInfo hook = Controller.GetType().GetMethods().FirstOrDefault(m => m.Name == "BeforeAssociate" && m.GetParameters().Length == 3);
                string[] answer = Controller is IBeforeAssociate ? ((IBeforeAssociate)Controller).BeforeAssociate(info, code, column.Title)
                    : hook == null ? Controller.SetBeforeAssociateSpecialInfo(info, code, column.Title)
                    : (string[])hook.Invoke(Controller, new[] { Activator.CreateInstance(hook.GetParameters()[0].ParameterType, url), code, column.Title });
                url = answer[0];
            }
            catch (Exception)
            {
                return null;
            }
            return url == null || url.StartsWith("/") || url.Contains("://") ? url : UrlInfo.GetRelationPath() + url;
        }

        private static string Encode(string text)
        {
            return HttpUtility.HtmlEncode(text);
        }
    }
}
