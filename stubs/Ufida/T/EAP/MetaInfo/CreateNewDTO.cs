// Stand-in for the platform's record of a function made by the designer's wizard (Ufida.T.EAP.MetaInfo.CreateNewDTO).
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
    public class CreateNewDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
