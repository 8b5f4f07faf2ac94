// Stand-in for the platform's SMS template service (Ufida.T.SM.MessageCenter.Interface.ISMSTemplate).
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
    public interface ISMSTemplate
    {
        void Create(SMSTemplateDTO dto);
        IList<SMSTemplateDTO> FindList(string whereSql);
        SMSTemplateDTO FindByID(string id);
        SMSTemplateDTO FindDtoByObject(string messageObject);
        /// <summary>The fields of the DTO that development set up for messages (lower case).</summary>
        IList<string> getDTODevelopFields(string dtoName);
    }
}
