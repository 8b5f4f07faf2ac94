// Stand-in for the platform's filter tables (Ufida.T.BAP.Base.Report.FilterInfo): dimension name -> table of chosen values.
using System;
using System.Collections.Generic;
using System.Data;

namespace Ufida.T.BAP.Base.Report
{
    [Serializable]
    public class FilterInfo : Dictionary<string, DataTable>
    {
    }
}
