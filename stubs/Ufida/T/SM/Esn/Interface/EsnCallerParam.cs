// Stand-in for the platform's parameters of a call from the enterprise social network (Ufida.T.SM.Esn.Interface.EsnCallerParam), kept in Session["SSO_EsnCallerParam"].
using System;

namespace Ufida.T.SM.Esn.Interface
{
    [Serializable]
    public class EsnCallerParam
    {
        public MelriLinActionTypeEnum ActionType { get; set; }
        public string MenuCode { get; set; }
        public string VoucherID { get; set; }
        public string ReportName { get; set; }
        public string ReportSolutionID { get; set; }
        public string AccountNum { get; set; }
        public string UserID { get; set; }
    }
}
