// Stand-in for the platform's group item of a query plan (Ufida.T.EAP.QueryExt.DTO.GroupItemInfo).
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
    public class GroupItemInfo : Ufida.T.EAP.Domains.DTO
    {
        public bool CanColumnGroup { get; set; }
        public bool CanRowGroup { get; set; }
        public bool ColumnGroup { get; set; }
        public bool RowGroup { get; set; }
        public bool IsFixed { get; set; }
        public string DTOProp { get; set; }
        public string RefDTOProp { get; set; }
        public int BeginGroupLevel { get; set; }
        public string ColumnName { get; set; }
        public int DateFieldGrpStyle { get; set; }
        public string DateFieldGrpStyleText { get; set; }
        public int EndGroupLevel { get; set; }
        public string FieldName { get; set; }
        public string GroupTitle { get; set; }
        public int GrpFieldType { get; set; }
        public object Ideap_reportsolution { get; set; }
        public bool IsGroup { get; set; }
        public bool IsHorizontal { get; set; }
        public bool IsHorizontalLayout { get; set; }
        public bool IsMutiLevelGroup { get; set; }
        public bool IsStaticGroup { get; set; }
        public bool IsSum { get; set; }
        public bool IsSystem { get; set; }
        public string PlanID { get; set; }
    }
}
