// Stand-in for the print module's template wizard choices (Ufida.T.EAP.Print.Controller.PrintWizzardSetting), kept in the session
// by the wizard: the voucher, the template's names, the header fields and the detail regions with their fields (title -> field).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Print.Controller
{
    [Serializable]
    public class PrintWizzardSetting
    {
        public string VoucherName;
        public string name;
        public string code;
        public string templateTitle;
        public PrintType printType;
        public Dictionary<string, object> selectHeadFields = new Dictionary<string, object>();
        public Dictionary<string, object> detailNames = new Dictionary<string, object>();
        public Dictionary<string, IList<KeyValuePair<string, object>>> detailFieldsHs = new Dictionary<string, IList<KeyValuePair<string, object>>>();
    }
}
