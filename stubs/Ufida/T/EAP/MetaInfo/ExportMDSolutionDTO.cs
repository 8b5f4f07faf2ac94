// Stand-in for the platform's metadata registration solution (the parts the wizard makes: Items, comma-separated) (Ufida.T.EAP.MetaInfo.ExportMDSolutionDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ExportMDSolutionDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Items { get; set; }
        public bool HasItems_Voucher() { return HasItem("Voucher"); }
        public bool HasItems_ViewSet() { return HasItem("ViewSet"); }
        public bool HasItems_Refset() { return HasItem("Refset"); }
        private bool HasItem(string item) { return Array.Exists((Items ?? "").Split(','), i => string.Equals(i.Trim(), item, StringComparison.OrdinalIgnoreCase)); }
    }
}
