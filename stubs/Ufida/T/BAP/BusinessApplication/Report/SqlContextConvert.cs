// Stand-in for the platform's SQL context conversion (Ufida.T.BAP.BusinessApplication.Report.SqlContextConvert<TFrom,TTo>): copies every member into a context of the other kind.
using System.Collections.Generic;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    public static class SqlContextConvert<TFrom, TTo> where TFrom : ReportSqlContext where TTo : ReportSqlContext, new()
    {
        public static TTo Convert(TFrom from)
        {
            TTo to = new TTo();
            foreach (var property in typeof(ReportSqlContext).GetProperties())
                if (property.CanWrite)
                    property.SetValue(to, property.GetValue(from, null), null);
            to.SpecialFields = new Dictionary<string, string>(from.SpecialFields);
            to.NoShowFields = new List<string>(from.NoShowFields);
            to.FieldsAndLeftTablesMappingInfo = new Dictionary<string, Dictionary<string, string>>(from.FieldsAndLeftTablesMappingInfo);
            to.CurrentLeftTablesCollection = new Dictionary<string, string>(from.CurrentLeftTablesCollection);
            return to;
        }
    }
}
