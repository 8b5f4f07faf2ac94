// Stand-in for the platform's sort of a report group (Ufida.T.EAP.ReportModel.GroupSort).
using System;

namespace Ufida.T.EAP.ReportModel
{
    [Serializable]
    public class GroupSort
    {
        public string FieldName { get; set; }
        public TDirection sortDirection { get; set; }
    }
}
