// Stand-in for the platform's item of a view set (Ufida.T.EAP.MetaInfo.ViewSetItemDTO).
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
    public class ViewSetItemDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IDViewSet { get; set; }
        public string Memo { get; set; }
        public EnumItem ParameterCode { get; set; }
        public string ParameterValue { get; set; }
    }
}
