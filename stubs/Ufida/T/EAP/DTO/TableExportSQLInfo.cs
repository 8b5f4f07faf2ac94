// Stand-in for the platform's table-export description (Ufida.T.EAP.DTO.TableExportSQLInfo): a table, its filter and its child tables.
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.DTO
{
    [Serializable]
    public class TableExportSQLInfo
    {
        public string TableName { get; set; }
        public string Memo { get; set; }
        /// <summary>The filter; a child's has {0}, {1}, ... for the parent row's RelatedParentFields.</summary>
        public string Where { get; set; }
        /// <summary>Comma-separated fields of the parent row put into the child's Where.</summary>
        public string RelatedParentFields { get; set; }
        public List<TableExportSQLInfo> SubTabls { get; set; }
    }
}
