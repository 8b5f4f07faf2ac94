// Stand-in for the platform's item of a query plan (Ufida.T.EAP.MetaInfo.SearchPlanItemAA).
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
    public class SearchPlanItemAA : Ufida.T.EAP.Domains.DTO
    {
        public string BeginText { get; set; }
        public string BeginValue { get; set; }
        public string EndText { get; set; }
        public string EndValue { get; set; }
        public object IdSearchPlanInfo { get; set; }
        public object Idsearchitem { get; set; }
        public bool IsControlFieldPermission { get; set; }
        public bool IsControlPermission { get; set; }
        public int OrderNum { get; set; }
        public object PlanId { get; set; }
        public object SearchItemId { get; set; }
        public bool Selected { get; set; }
    }
}
