// Stand-in for the platform's service giving the depth of an archive tree (Ufida.T.EAP.Report.Interface.IGetMaxLevelOfBaseInfo: the namespace both its callers, 088 and 089, import).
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

namespace Ufida.T.EAP.Report.Interface
{
    public interface IGetMaxLevelOfBaseInfo
    {
        bool IsLevelBaseInfo(string dtoName);
        string GetTableNameByFieldName(string fieldName);
    }
}
