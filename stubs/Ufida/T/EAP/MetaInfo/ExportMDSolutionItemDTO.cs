// Stand-in for the platform's item of a metadata registration solution (Ufida.T.EAP.MetaInfo.ExportMDSolutionItemDTO): one part the
// wizard makes (ItemName: Menu, Voucher, ViewSet, Refset, ...), under its solution.
using System;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ExportMDSolutionItemDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdExportMDSolutionDTO { get; set; }
        public string ItemName { get; set; }
    }
}
