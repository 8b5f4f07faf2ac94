// Stand-in for the platform's message association service (Ufida.T.SM.MessageCenter.Interface.IMessageAssociateInfo).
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

namespace Ufida.T.SM.MessageCenter.Interface
{
    public interface IMessageAssociateInfo
    {
        IList<MessageAssociateInfoDTO> FindList(string whereSql);
        MessageAssociateInfoDTO FindDTO(string whereSql);
        Ufida.T.EAP.Data.UFTable FindTable(string fields, string whereSql);
    }
}
