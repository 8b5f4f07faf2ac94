// Stand-in for the platform's lookup list service (Ufida.T.EAP.Interface.IRefListService).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.Interface
{
    public interface IRefListService
    {
    }
}
