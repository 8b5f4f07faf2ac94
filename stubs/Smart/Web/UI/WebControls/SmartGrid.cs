// Stand-in for the third-party grid control (Smart.Web.UI.WebControls.SmartGrid, not served by a registry): its column lists,
// rendered as a header row of the columns, then the rows of the bound table.
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Smart.Web.UI.WebControls
{
    [ParseChildren(true), PersistChildren(false)]
    public class SmartGrid : WebControl
    {
        private readonly List<SmartGridColumn> columns = new List<SmartGridColumn>();
        private readonly List<SmartGridColumn> frozenColumns = new List<SmartGridColumn>();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<SmartGridColumn> Columns { get { return columns; } }
        public List<SmartGridColumn> FrozenColumns { get { return frozenColumns; } }
        public bool ColumnSizeable { get; set; }
        public object DataSource { get; set; }
        /// <summary>Each row starts with a check box (named by the grid's id + "_selected", the row's index as value).</summary>
        public bool ShowRowCheckBox { get; set; }

        /// <summary>A header row of the columns, then the bound DataTable's rows, one cell a column (all the table's columns when
        /// none is set).</summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            DataTable table = DataSource as DataTable ?? (DataSource as DataView)?.ToTable();
            var all = new List<SmartGridColumn>(frozenColumns);
            all.AddRange(columns);
            if (table == null && all.Count == 0)
                return;
            var fields = all.ConvertAll(column => column.DataField);
            if (fields.Count == 0)
                foreach (DataColumn column in table.Columns) fields.Add(column.ColumnName);
            writer.Write("<table>");
            if (all.Count > 0)
            {
                writer.Write("<tr>");
                if (ShowRowCheckBox)
                    writer.Write("<th></th>");
                foreach (SmartGridColumn column in all)
                    writer.Write("<th" + HeaderAttributes(column) + ">" + System.Web.HttpUtility.HtmlEncode(column.Caption) + "</th>");
                writer.Write("</tr>");
            }
            if (table != null)
                foreach (DataRow row in table.Rows)
                {
                    writer.Write("<tr>");
                    if (ShowRowCheckBox)
                        writer.Write("<td><input type=\"checkbox\" name=\"" + UniqueID + "_selected\" value=\"" + table.Rows.IndexOf(row) + "\" /></td>");
                    foreach (string field in fields)
                        writer.Write("<td>" + System.Web.HttpUtility.HtmlEncode(table.Columns.Contains(field) ? row[field].ToString() : "") + "</td>");
                    writer.Write("</tr>");
                }
            writer.Write("</table>");
        }

        /// <summary>The column's field, width, format and whether it is hidden or read-only; for a column of a kind of its own (an
        /// editor or a link), the kind and the settings that kind adds.</summary>
        private static string HeaderAttributes(SmartGridColumn column)
        {
            var attributes = new System.Text.StringBuilder(" field=\"" + System.Web.HttpUtility.HtmlAttributeEncode(column.DataField) + "\"");
            if (!column.Width.IsEmpty)
                attributes.Append(" width=\"" + column.Width + "\"");
            if (!string.IsNullOrEmpty(column.Format))
                attributes.Append(" format=\"" + System.Web.HttpUtility.HtmlAttributeEncode(column.Format) + "\"");
            if (!column.Visible)
                attributes.Append(" hidden");
            if (column.ReadOnly)
                attributes.Append(" readonly");
            if (column.GetType() != typeof(SmartGridColumn))
                attributes.Append(" kind=\"" + column.GetType().Name + "\"");
            foreach (System.Reflection.PropertyInfo property in column.GetType().GetProperties())
            {
                object value = property.DeclaringType.IsSubclassOf(typeof(SmartGridColumn)) && property.CanWrite ? property.GetValue(column, null) : null;
                if (value is string && (string)value != "" || value is bool && (bool)value)
                    attributes.Append(" " + property.Name.ToLowerInvariant() + "=\"" + System.Web.HttpUtility.HtmlAttributeEncode(value.ToString()) + "\"");
            }
            return attributes.ToString();
        }
    }
}
