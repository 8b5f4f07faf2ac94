// Stand-in for the platform's metadata registration solution (the parts the wizard makes: Items, by ItemName) (Ufida.T.EAP.MetaInfo.ExportMDSolutionDTO).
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
        public List<ExportMDSolutionItemDTO> Items { get; set; } = new List<ExportMDSolutionItemDTO>();
        public bool HasItems_Menu() { return HasItem("Menu"); }
        public bool HasItems_Voucher() { return HasItem("Voucher"); }
        public bool HasItems_ViewSet() { return HasItem("ViewSet"); }
        public bool HasItems_Refset() { return HasItem("Refset"); }
        private bool HasItem(string item) { return Items != null && Items.Exists(i => string.Equals((i.ItemName ?? "").Trim(), item, StringComparison.OrdinalIgnoreCase)); }
        /// <summary>A solution the wizard works from must make the menu.</summary>
        public void CheckMDSolution()
        {
            if (!HasItems_Menu())
                throw new Ufida.T.EAP.ErrorInfo.BusinessException("注册方案" + Name + "没有菜单项");
        }
    }
}
