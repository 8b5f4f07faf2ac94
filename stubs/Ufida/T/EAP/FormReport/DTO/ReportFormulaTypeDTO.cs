// Stand-in for the form-report function category DTO (Ufida.T.EAP.FormReport.DTO.ReportFormulaTypeDTO): a node of the category tree, a row of eap_reportformulatype.
using System;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportFormulaTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public string TypeID { get; set; }
        public string IdParent { get; set; }
        public string TypeName { get; set; }
        public int IsEndNode { get; set; }
        public int TypeLevel { get; set; }
        /// <summary>Whether the category is shown in the formula wizard.</summary>
        public bool IsVisible { get; set; }

        /// <summary>The same category (its TypeID), as the list checks of the callers compare them.</summary>
        public override bool Equals(object obj)
        {
            var other = obj as ReportFormulaTypeDTO;
            return other != null && string.Equals(other.TypeID, TypeID, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (TypeID ?? "").ToLowerInvariant().GetHashCode();
        }
    }
}
