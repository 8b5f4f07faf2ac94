// Stand-in for the platform's editable grid (TongGrid) definition (Ufida.T.EAP.SystemObject.TongGrid.TableInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.SystemObject.TongGrid
{
    [Serializable]
    public class TableInfo : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>The id of the definition a designer deletes through this part: its own.</summary>
        public object DeleteID { get { return ID; } }
        public bool AllowAdd { get; set; }
        public bool AllowDelete { get; set; }
        public bool AllowSorting { get; set; }
        public string ChildFieldName { get; set; }
        public bool ColumnMoveable { get; set; }
        public bool ColumnSizeable { get; set; }
        public List<Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo> Columns { get; set; } = new List<Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo>();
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
        public EnumItem TableTypeEnu { get; set; }
        public string Title { get; set; }
        public bool TotalRowVisible { get; set; }
        public bool Visible { get; set; }
        public object VoucherID { get; set; }
        public string OnEnterRow { get; set; }
        public bool AllowCopyNew { get; set; }
    }
}
