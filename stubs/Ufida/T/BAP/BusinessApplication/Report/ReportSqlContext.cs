// Stand-in for the platform's report SQL context (Ufida.T.BAP.BusinessApplication.Report.ReportSqlContext): what a report
// tells the SQL interpreter (join map, computed fields, hidden fields, permission columns) and what it was asked for.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    [Serializable]
    public class ReportSqlContext
    {
        private SearchPlanInfo searchPlanInfo = new SearchPlanInfo();

        public ReportSqlContext()
        {
            SpecialFields = new Dictionary<string, string>();
            NoShowFields = new List<string>();
            FieldsAndLeftTablesMappingInfo = new Dictionary<string, Dictionary<string, string>>();
            CurrentLeftTablesCollection = new Dictionary<string, string>();
            DataAuthFieldMapping = new Dictionary<string, string>();
            FilterFieldMapping = new Dictionary<string, string>();
            NameCollectionDictionary = new Dictionary<string, List<string>>();
            QueryString = new NameValueCollection();
            ColumnsInfoList = new List<ReportTableColumnInfo>();
            GroupColInfoCollection = new GroupColumnInfoCollection();
            AliasNameAndSelectFieldNameMapping = new Dictionary<string, string>();
            SortColumnDict = new DictionaryWithInsert<string, string>();
        }

        public string ReportName { get; set; }
        public object UserID { get; set; }
        public ReportSearchType ReportSearchType { get; set; }
        public ReportType ReportType { get; set; }
        public ReportSolution ReportSolution { get; set; }
        public FilterContext FilterContext { get; set; }
        public NameValueCollection QueryString { get; set; }
        public string DbTempTableName { get; set; }

        public SearchPlanInfo SearchPlanInfo
        {
            get { return searchPlanInfo; }
            set { searchPlanInfo = value ?? new SearchPlanInfo(); }
        }

        public SearchPlanItemCollection SearchPlanItems
        {
            get { return SearchPlanInfo.SearchPlanItems; }
        }

        /// <summary>The report's columns, in order.</summary>
        public List<ReportTableColumnInfo> ColumnsInfoList { get; set; }

        public List<ReportTableColumnInfo> VisibleColumnsInfoList
        {
            get { return ColumnsInfoList.FindAll(c => !NoShowFields.Contains(c.FieldName)); }
        }

        public GroupColumnInfoCollection GroupColInfoCollection { get; set; }
        /// <summary>Report field -> SQL expression.</summary>
        public Dictionary<string, string> SpecialFields { get; set; }
        /// <summary>Report fields left out of the select list.</summary>
        public List<string> NoShowFields { get; set; }
        /// <summary>Alias -> table mapping (from ReportSqlBuilder.GetLeftTableMapping).</summary>
        public Dictionary<string, Dictionary<string, string>> FieldsAndLeftTablesMappingInfo { get; set; }
        /// <summary>The aliases the interpreter joined.</summary>
        public Dictionary<string, string> CurrentLeftTablesCollection { get; set; }
        /// <summary>Permission DTO name -> column.</summary>
        public Dictionary<string, string> DataAuthFieldMapping { get; set; }
        public Dictionary<string, string> FilterFieldMapping { get; set; }
        public Dictionary<string, List<string>> NameCollectionDictionary { get; set; }
        public DictionaryWithInsert<string, string> SortColumnDict { get; set; }
        public bool IsCustomizeOrder { get; set; }
        /// <summary>Column alias -> its select expression.</summary>
        public Dictionary<string, string> AliasNameAndSelectFieldNameMapping { get; set; }
    }
}
