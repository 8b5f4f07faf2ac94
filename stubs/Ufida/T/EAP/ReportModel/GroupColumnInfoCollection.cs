// Stand-in for the platform's grouping columns of a report solution (Ufida.T.EAP.ReportModel.GroupColumnInfoCollection).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.ReportModel
{
    [Serializable]
    public class GroupColumnInfoCollection
    {
        public bool IsExistGroup(string fieldName)
        {
            return GetGroupInfo(fieldName) != null;
        }
        private List<GroupColumnInfo> groupColumnInfos = new List<GroupColumnInfo>();

        public GroupColumnInfoCollection()
        {
        }

        public GroupColumnInfoCollection(IList<GroupColumnInfo> infos)
        {
            if (infos != null)
                groupColumnInfos.AddRange(infos);
        }

        /// <summary>The groupings by field name, as the reports that read them as a dictionary take them.</summary>
        public static implicit operator Dictionary<string, Ufida.T.BAP.BusinessApplication.Report.GroupColInfoWithMetaData>(GroupColumnInfoCollection collection)
        {
            var dict = new Dictionary<string, Ufida.T.BAP.BusinessApplication.Report.GroupColInfoWithMetaData>(StringComparer.OrdinalIgnoreCase);
            foreach (GroupColumnInfo info in collection.groupColumnInfos)
                dict[info.FieldName] = new Ufida.T.BAP.BusinessApplication.Report.GroupColInfoWithMetaData { GroupColumnInfo = info };
            return dict;
        }

        public List<GroupColumnInfo> GroupColumnInfos
        {
            get { return groupColumnInfos; }
        }

        /// <summary>The grouping on this field (name compared without case), or null.</summary>
        public GroupColumnInfo GetGroupInfo(string fieldName)
        {
            return groupColumnInfos.Find(g => string.Equals(g.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        }

        public GroupColumnInfo GetGroupInfoByColuName(string columnName)
        {
            return groupColumnInfos.Find(g => string.Equals(g.ColumnName ?? g.FieldName, columnName, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsExistGroupByColuName(string columnName)
        {
            return GetGroupInfoByColuName(columnName) != null;
        }

        public bool IsExistMutiLevelGroup(string fieldName)
        {
            GroupColumnInfo info = GetGroupInfo(fieldName);
            return info != null && info.IsMutiLevelGroup;
        }

        public GroupColumnInfo GetMutiLevelGroupInfo(string fieldName)
        {
            GroupColumnInfo info = GetGroupInfo(fieldName);
            return info != null && info.IsMutiLevelGroup ? info : null;
        }

        public IList<GroupColumnInfo> GetColumnExpendGroupInfoList()
        {
            return groupColumnInfos.FindAll(g => g.IsColumnExpend);
        }
    }
}
