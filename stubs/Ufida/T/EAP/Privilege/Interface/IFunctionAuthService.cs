// Stand-in for the platform's function-rights service (Ufida.T.EAP.Privilege.Interface.IFunctionAuthService).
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

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IFunctionAuthService
    {
        /// <summary>Whether the account keeps data by marketing organisation.</summary>
        bool IsSetupMarketOrgan();
        bool CopyFunctionFieldOP(string copyMenuCode, string newMenuCode, string baseMenuCode);
        void CreateByDtoInfo(string functionCode, string parentCode, string sourceCode, DTOInfo entity);
        void Delete(string menuCode);
    }
}
