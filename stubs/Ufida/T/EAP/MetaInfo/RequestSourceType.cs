// Stand-in for the platform's kinds of function a toolbar is made for (menu type codes; archive type 4 is the editable list) (Ufida.T.EAP.MetaInfo.RequestSourceType).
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
    public class RequestSourceType
    {
        public const string BaseInfo = "1";
        public const string Voucher = "2";
        public const string Report = "3";
        public const string EDITLIST = "4";
    }
}
