// Stand-in for the platform's report column expression (Ufida.T.EAP.Report.Model.CustomExpress): an RDLC expression for a part of a column.
using System;

namespace Ufida.T.EAP.Report.Model
{
    [Serializable]
    public class CustomExpress
    {
        public string Name { get; set; }
        public string Express { get; set; }
        public ExpressType ExpType { get; set; }
    }
}
