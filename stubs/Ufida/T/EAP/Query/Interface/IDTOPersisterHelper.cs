// Stand-in for the platform's metadata export helper (Ufida.T.EAP.Query.Interface.IDTOPersisterHelper).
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

namespace Ufida.T.EAP.Query.Interface
{
    public interface IDTOPersisterHelper
    {
        string GetExportMetaSql(string dtoName, string whereSql);
    }
}
