// Stand-in for the form-report report type (Ufida.T.EAP.FormReport.DTO.ReportTypeDTO): a node of the report-type tree.
using System;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public string TypeID { get { return Convert.ToString(ID); } set { ID = value; } }
        public string TypeName { get; set; }
        public string ParentID { get; set; }
        public int IsSystem { get; set; }
        /// <summary>Depth in the tree (0: a root), 1 when the type has sub-types, and the order the tree is sorted by.</summary>
        public int TypeLevel { get; set; }
        public int HasChild { get; set; }
        public int NumbID { get; set; }
        public string SubSysId { get; set; }
    }
}
