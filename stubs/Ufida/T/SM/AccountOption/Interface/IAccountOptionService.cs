// Stand-in for the platform's account option service (Ufida.T.SM.AccountOption.Interface.IAccountOptionService).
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

namespace Ufida.T.SM.AccountOption.Interface
{
    public interface IAccountOptionService
    {
        void ClearAccountInfoCache(string dsName);

        bool IsPasswordValid(string optionName, string password);

        public Ufida.T.SM.AccountInfo.DTO.AccInformationDTO GetAccountInfo(string moduleName, string name);
        /// <summary>The option of that name in whichever module holds it.</summary>
        public Ufida.T.SM.AccountInfo.DTO.AccInformationDTO GetAccountInfo(string name);
        object GetAccValue(Type valueType, string optionName);
        /// <summary>Applies the account's closing options to the account database (after an upgrade).</summary>
        void DoAllAccOperator(string dsName);
        /// <summary>The options of a module (every option for "").</summary>
        System.Collections.Generic.IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> GetAccountInfoList(string moduleName);
    }
}
