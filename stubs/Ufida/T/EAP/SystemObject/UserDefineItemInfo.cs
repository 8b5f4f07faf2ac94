// Stand-in for the platform's user-defined field description (Ufida.T.EAP.SystemObject.UserDefineItemInfo).
using System;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class UserDefineItemInfo
    {
        public string FieldName { get; set; }
        public string Title { get; set; }
        /// <summary>1 head, 2 body.</summary>
        public int Type { get; set; }
        public string FieldType { get; set; }
        public bool IsDecimal { get; set; }
        public int Precision { get; set; }
        public string DefaultValue { get; set; }
        public Guid ID { get; set; }
        public string CtlID { get; set; }
        public string OriginalTitle { get; set; }
        public string ValueFrom { get; set; }
        public string Expression { get; set; }
        public string ExpressionTips { get; set; }
        public string UserPrompt { get; set; }
        public int MaxLength { get; set; }
        public string EnumName { get; set; }
        public string RefDTOName { get; set; }
        public string RefLinkField { get; set; }
        public string RefShowField { get; set; }
        public string TabPageName { get; set; }
        public string VoucherIDs { get; set; }
        public string VoucherNames { get; set; }
        public bool IsPublic { get; set; }
        public bool beUsed { get; set; }
        public bool Apply { get; set; }
        public bool Visible { get; set; }
        public bool AllowNone { get; set; }
        public bool EditReadOnly { get; set; }
        public bool RecordValue { get; set; }
    }
}
