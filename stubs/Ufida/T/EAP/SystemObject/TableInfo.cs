// Stand-in for the platform's table metadata (Ufida.T.EAP.SystemObject.TableInfo): a table of a voucher template.
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class TableInfo : Ufida.T.EAP.SystemObject.TongGrid.TableInfo
    {
        public string OnRowAdded { get; set; }
        public bool IsSumDetail { get; set; }
        /// <summary>The detail table a sum table sums ("" for none).</summary>
        public string SumFrom { get; set; }
        public int EmptyRowCount { get; set; }
        public string TableFixedHeight { get; set; }
        public int ProviderType { get; set; }
        public bool Enable { get; set; }

        /// <summary>The column of the table by name (any case), or null.</summary>
        public TableColumnInfo FindColumn(string name)
        {
            return Columns.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }
        public bool AllowAdd { get; set; }
        public bool AllowDelete { get; set; }
        public bool AllowSorting { get; set; }
        public string ChildFieldName { get; set; }
        public bool ColumnMoveable { get; set; }
        public bool ColumnSizeable { get; set; }
        public List<TableColumnInfo> Columns { get; set; } = new List<TableColumnInfo>();

        /// <summary>A copy with copies of its columns.</summary>
        public override object Clone()
        {
            var copy = (TableInfo)base.Clone();
            copy.Columns = Columns == null ? null : Columns.ConvertAll(c => (TableColumnInfo)c.Clone());
            return copy;
        }
        public string DtoName { get; set; }
        public string DynPropertyString { get; set; }
        public string OriginalTitle { get; set; }
        public string ParentFieldName { get; set; }
        public string ParentTable { get; set; }
        public bool ReadOnly { get; set; }
        public bool RowHeaderVisible { get; set; }
        public bool StatusBarVisible { get; set; }
        public int TabIndex { get; set; }
        public string TableType { get; set; }
        public Ufida.T.EAP.Domains.EnumItem TableTypeEnu { get; set; }
        public string Title { get; set; }
        public bool TotalRowVisible { get; set; }
        /// <summary>Shown on the card; a new grid is (a page that makes one sets only what differs, 009).</summary>
        public bool Visible { get; set; } = true;
        public object VoucherID { get; set; }

        /// <summary>Keeps the dynamic fields in the named string property, as XML (DynamicFieldsXml).</summary>
        public void SaveDynPropertyToField(string field)
        {
            SetFieldValue(field, DynamicFieldsXml.ToXml(this));
        }
    }
}
