// Stand-in for the platform's user enumeration with its items (Ufida.T.EAP.Domains.EnumObj).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.Domains
{
    [Serializable]
    public class EnumObj : Ufida.T.EAP.Domains.DTO
    {
        public List<EnumItem> Items { get; set; } = new List<EnumItem>();
        public string Id { get { return Convert.ToString(ID); } }
        public string Title { get; set; }
    }
}
