using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Mutex.DTO
{
    /// <summary>
    /// 后台功能清单
    /// </summary>
     [Serializable]
    public class Eap_FunctionListDTO:Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// 功能ID
        /// </summary>
        public string FunctionID;
        /// <summary>
        /// 功能标记
        /// </summary>
        public string FunctionTag;
        /// <summary>
        /// 功能名称
        /// </summary>
        public string FunctionName;
        /// <summary>
        /// 简要描述
        /// </summary>
        public string FunctionDesc;

    }
}
