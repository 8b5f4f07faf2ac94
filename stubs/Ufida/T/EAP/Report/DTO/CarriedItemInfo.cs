// Stand-in for the platform's carried item of a report solution (Ufida.T.EAP.Report.DTO.CarriedItemInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class CarriedItemInfo : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>The search plan item the carried item shows.</summary>
        public Ufida.T.EAP.QueryExt.DTO.SearchPlanItem PlanItem { get; set; }
        public string ColumnName { get; set; }
        public bool Display { get; set; }
        public string DisplayName { get; set; }
        public string DisplayValue { get; set; }
        public object FilterItemID { get; set; }
        public object Ideap_reportsolution { get; set; }
        public bool IsSystem { get; set; }
        public string ItemKey { get; set; }
        public int ItemType { get; set; }
        public bool MustDisplay { get; set; }
        public int Position { get; set; }
        public string ReportName { get; set; }
        public int ShowIndex { get; set; }
        public string ShowedName { get; set; }
        public string ShowedValue { get; set; }
    }
}
