// Stand-in for the platform's reference-grid query parameters (Ufida.T.EAP.DataStruct.DataParas).
using System;

namespace Ufida.T.EAP.DataStruct
{
    [Serializable]
    public class DataParas
    {
        public string DataSourceKey { get; set; }
        public string CategoryData { get; set; }
        public string CategoryTree { get; set; }
        public string UserId { get; set; }
        public string ColumnKey { get; set; }
        public string MustShowField { get; set; }
        public string CodeFilterValue { get; set; }
        public string RefControlText { get; set; }
        public string Where { get; set; }
        public bool IsLoadAll { get; set; }
        public bool IsSelectGrid { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public bool IsFirst { get; set; }
        public string DBAccount { get; set; }
        public string Search { get; set; }
        public string Mode { get; set; }
        public string menuCode { get; set; }
        /// <summary>A query of the caller's that the reference data comes from instead of the reference's own.</summary>
        public string CustomDefined { get; set; }
        public string BussCode { get; set; }
        public bool OnlyDisplayEndNode { get; set; }
        public bool IncludeDisabled { get; set; }
        public bool MidNodeAsOpe { get; set; }
        public string EndCodeValues { get; set; }
    }
}
