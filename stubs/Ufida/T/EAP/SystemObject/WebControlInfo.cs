// Stand-in for the platform's web control placed on a voucher tab (Ufida.T.EAP.SystemObject.WebControlInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class WebControlInfo : Ufida.T.EAP.Domains.DTO
    {
        public object VoucherID { get; set; }
        public object TabID { get; set; }
        public string Parent { get; set; }
    }
}
