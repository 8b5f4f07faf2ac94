// Stand-in for the platform's grid control (Ufida.T.EAP.WebControls.Grid.TongGrid): the third-party grid (SmartGrid) under the platform's name,
// with the client function to call once it has loaded in "afterLoadGrid".
namespace Ufida.T.EAP.WebControls.Grid
{
    public class TongGrid : Smart.Web.UI.WebControls.SmartGrid
    {
        public bool RowHeaderVisible { get; set; }
        /// <summary>The page asks for one page of rows at a time; Clear drops the columns and the data.</summary>
        public bool AllowCustomPaging { get; set; }
        public void Clear()
        {
            Columns.Clear();
            DataSource = null;
        }
        public string OnEnterRow { get; set; }
        public bool ShowPopToolBar { get; set; }
        public string OnRowDeleting { get; set; }
        public void AddColumn(Smart.Web.UI.WebControls.SmartGridColumn column)
        {
            Columns.Add(column);
        }
        /// <summary>The client function run when the grid has loaded.</summary>
        public string AfterLoadGrid { get; set; }
        public bool AllowAdd { get; set; }
        public bool AllowDelete { get; set; }
        public string OnRowClicked { get; set; }
        /// <summary>The title of the tab the grid is shown under.</summary>
        public string ParentFieldName { get; set; }
        public int RowCount
        {
            get { return DataSource is System.Data.DataTable ? ((System.Data.DataTable)DataSource).Rows.Count : 0; }
        }
        private readonly System.Collections.Generic.Dictionary<string, bool> enabledCells = new System.Collections.Generic.Dictionary<string, bool>();
        /// <summary>Whether the cell (row, column) can be edited.</summary>
        public void setEnableCell(int row, string columnName, bool enabled)
        {
            enabledCells[row + "|" + columnName] = enabled;
        }
        public bool AllowPaging { get; set; }
        public int PageSize { get; set; }
        public int PageCount { get; set; }
        public bool AllowSorting { get; set; }
        public bool ReadOnly { get; set; }
        public bool ColumnMovable { get; set; }
        public bool StatusBarVisible { get; set; }
        public bool AllowLoadOnDemand { get; set; }
        public Smart.Web.UI.WebControls.SelectionMode SelectionMode { get; set; }
        /// <summary>The client functions called when a column is moved or resized, more rows are wanted, a row is double-clicked or Enter is pressed on it.</summary>
        public string OnColumnMove { get; set; }
        public string OnColumnResize { get; set; }
        public string OnLoadOnDemand { get; set; }
        public string OnRowDblClicked { get; set; }
        public string OnRowReturnKeyStroked { get; set; }
        /// <summary>The client functions called when a cell's value changes and when a row is clicked.</summary>
        public string OnValueChange { get; set; }
        public string OnRowClick { get; set; }
        /// <summary>The grid's definition, and the XML of its multi-row header (&lt;col&gt; elements).</summary>
        public Ufida.T.EAP.SystemObject.TongGrid.TableInfo TableInfo { get; set; }
        public string MultirowHeaderXml { get; set; }

        /// <summary>The column of that name (any case), null when the grid has none or it is not a platform column.</summary>
        public TongColumn ColumnFromName(string name)
        {
            return Columns.FromColumnName(name) as TongColumn;
        }

        public void InsertColumn(int index, Smart.Web.UI.WebControls.SmartGridColumn column)
        {
            Columns.Insert(index, column);
        }

        public void SetColumnVisible(string name, bool visible)
        {
            Smart.Web.UI.WebControls.SmartGridColumn column = Columns.FromColumnName(name);
            if (column != null)
                column.Visible = visible;
        }

        public void SetColumnEnabled(string name, bool enabled)
        {
            Smart.Web.UI.WebControls.SmartGridColumn column = Columns.FromColumnName(name);
            if (column != null)
                column.ReadOnly = !enabled;
        }

        /// <summary>The grid keeps its bound rows in the view state (as its client posts them back): on a postback they are its data
        /// again, and the rows checked are read from them.</summary>
        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (DataSource is System.Data.DataTable)
                ViewState["rows"] = DataSource;
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            if (DataSource == null)
                DataSource = ViewState["rows"];
        }

        /// <summary>The bound table's rows the user checked (row indexes posted back in the field named by the grid's id + "_selected", comma-separated).</summary>
        public System.Data.DataRow[] SelectedRows
        {
            get
            {
                System.Data.DataTable table = DataSource as System.Data.DataTable ?? ViewState["rows"] as System.Data.DataTable;
                string posted = Page == null ? null : Page.Request.Form[UniqueID + "_selected"];
                if (table == null || string.IsNullOrEmpty(posted))
                    return new System.Data.DataRow[0];
                var rows = new System.Collections.Generic.List<System.Data.DataRow>();
                foreach (string index in posted.Split(','))
                {
                    int i;
                    if (int.TryParse(index, out i) && i >= 0 && i < table.Rows.Count)
                        rows.Add(table.Rows[i]);
                }
                return rows.ToArray();
            }
        }

        /// <summary>The grid shows the free-item columns, and a quick sum row.</summary>
        public bool EnableFreeItem { get; set; }
        public bool QuickSum { get; set; }

        /// <summary>The grid's platform columns.</summary>
        public System.Collections.Generic.List<TongColumn> TongColumns
        {
            get { return Columns.FindAll(c => c is TongColumn).ConvertAll(c => (TongColumn)c); }
        }
        public string TableID { get; set; }
        public string OnRowDataCheck { get; set; }
        public string OnRefClick { get; set; }
        public string OnComboClick { get; set; }
        public string BeforeCellEdit { get; set; }

        protected override void AddAttributesToRender(System.Web.UI.HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!string.IsNullOrEmpty(AfterLoadGrid))
                writer.AddAttribute("afterLoadGrid", AfterLoadGrid);
        }
    }
}
