// Stand-in for the platform's parameter of a view module (Ufida.T.EAP.MetaInfo.ViewParameterDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ViewParameterDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem ParameterCode { get; set; }
        public object ParentID { get; set; }
    }
}
