// Stand-in for the third-party grid control (Smart.Web.UI.WebControls.SmartGrid, not served by a registry): its column lists, and
// the rows of the bound table.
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

        /// <summary>The bound DataTable's rows, one cell a column (all the table's columns when none is set).</summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            DataTable table = DataSource as DataTable ?? (DataSource as DataView)?.ToTable();
            if (table == null)
                return;
            var fields = new List<string>();
            foreach (SmartGridColumn column in frozenColumns) fields.Add(column.DataField);
            foreach (SmartGridColumn column in columns) fields.Add(column.DataField);
            if (fields.Count == 0)
                foreach (DataColumn column in table.Columns) fields.Add(column.ColumnName);
            writer.Write("<table>");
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
    }
}
