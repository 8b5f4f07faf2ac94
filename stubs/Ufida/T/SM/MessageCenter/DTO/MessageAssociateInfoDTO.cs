// Stand-in for the platform's message association of a voucher type (Ufida.T.SM.MessageCenter.DTO.MessageAssociateInfoDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;

namespace Ufida.T.SM.MessageCenter.DTO
{
    [Serializable]
    public class MessageAssociateInfoDTO : Ufida.T.EAP.Domains.DTO
    {
        public string AssociateField { get; set; }
        public string AssociateSelectField { get; set; }
        public string AssociateType { get; set; }
        public string MessageObject { get; set; }
    }
}
