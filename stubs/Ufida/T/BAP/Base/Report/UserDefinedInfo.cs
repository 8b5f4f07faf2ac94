// Stand-in for the platform's report key/value bag (Ufida.T.BAP.Base.Report.UserDefinedInfo): a missing key reads as null.
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Base.Report
{
    [Serializable]
    public class UserDefinedInfo : Dictionary<string, string>
    {
        public new string this[string key]
        {
            get { string value; return key != null && TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }
    }
}
