// Stand-in for the platform's report parameter (Ufida.T.EAP.ReportModel.ReportParameter): a name and its default value.
using System;

namespace Ufida.T.EAP.ReportModel
{
    [Serializable]
    public class ReportParameter
    {
        public ReportParameter()
        {
        }

        public ReportParameter(string name, string defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; set; }
        public object DefaultValue { get; set; }
        public TDataType DataType { get; set; }
    }
}
