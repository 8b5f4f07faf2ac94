// Stand-in for the platform's runtime query item (Ufida.T.EAP.QueryExt.DTO.SearchItem).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class SearchItem : Ufida.T.EAP.Domains.DTO
    {
        public bool IsBetween { get; set; }
        public string ColumnName { get; set; }
        /// <summary>How the item is edited.</summary>
        public SearchItemCtrlInfo CtrlInfo { get; set; } = new SearchItemCtrlInfo();
        public string FieldTitle { get; set; }
        public string FieldName { get; set; }
        public bool IsSystem { get; set; }
        public bool CanFilterSearch { get; set; }
    }
}
