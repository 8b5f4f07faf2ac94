// Stand-in for the platform's menu entry (Ufida.T.EAP.MetaInfo.MenuInfoDTO).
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
    public class MenuInfoDTO : Ufida.T.EAP.Domains.DTO
    {
        public int TFlag { get; set; }
        public int AccountType { get; set; }
        public int AutoID { get; set; }
        public bool EndGrade { get; set; }
        public int Grade { get; set; }
        public string InID { get; set; }
        public bool IsControl { get; set; }
        public int Order { get; set; }
        public string RequestUrl { get; set; }
        public string ShortCut { get; set; }
        public object SubID { get; set; }
        public string SupMenuID { get; set; }
        public bool Visibility { get; set; }
    }
}
