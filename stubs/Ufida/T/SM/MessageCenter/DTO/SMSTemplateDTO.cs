// Stand-in for the platform's SMS template of a voucher type (Ufida.T.SM.MessageCenter.DTO.SMSTemplateDTO).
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
    public class SMSTemplateDTO : Ufida.T.EAP.Domains.DTO
    {
        public string MessageObject { get; set; }
        public string SelectFields { get; set; }
        public string SubjectTitle { get; set; }
        public string SubjectValue { get; set; }
        public string BodyTitle { get; set; }
        /// <summary>How many detail rows a message sends (-1: all).</summary>
        public int SendNum { get; set; }
        public Ufida.T.EAP.Domains.EnumItem MessageType { get; set; }
    }
}
