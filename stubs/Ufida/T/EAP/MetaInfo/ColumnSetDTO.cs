// Stand-in for the platform's list column of a column-set solution (Ufida.T.EAP.MetaInfo.ColumnSetDTO).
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
    public class ColumnSetDTO : Ufida.T.EAP.Domains.DTO
    {
        public byte Align { get; set; }
        public string BooleanTxt { get; set; }
        public string Caption { get; set; }
        public int ColPos { get; set; }
        public string ColumnFormatString { get; set; }
        public DateTime CreatedTime { get; set; }
        public string DTOProp { get; set; }
        public int DecimalDigits { get; set; }
        public bool Display { get; set; }
        public bool DisplayOld { get; set; }
        public string DynPropertyString { get; set; }
        public string ExpressionName { get; set; }
        public string Field { get; set; }
        public string FieldExpression { get; set; }
        public string FieldType { get; set; }
        public bool Fixed1 { get; set; }
        public object Idparent { get; set; }
        public bool IsAsSearchCategoryField { get; set; }
        public bool IsDevField { get; set; }
        public bool IsMergeColumn { get; set; }
        public bool IsSystem { get; set; }
        public bool MustSelect { get; set; }
        public bool NeedReSetBooleanTxt { get; set; }
        public bool NeedSum { get; set; }
        public int NegativeFormatMode { get; set; }
        public string OrderMode { get; set; }
        public int? Precision { get; set; }
        public bool PropTitleCanChange { get; set; }
        public string QryField { get; set; }
        public string RefDtoProp { get; set; }
        public object SolutionID { get; set; }
        public int Width { get; set; }
    }
}
