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
    }
}
