using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Mutex.DTO
{
    /// <summary>
    /// 互斥内容DTO
    /// </summary>
    [Serializable]
    public class EAP_MutexContentDTO : Ufida.T.EAP.Domains.DTO
    {
       
        /// <summary>
        /// 互斥项目ID
        /// </summary>
        public string MutexID;
        /// <summary>
        /// 功能标记
        /// </summary>
        public string FunctionTag;
        /// <summary>
        /// 互斥类型
        /// </summary>
        public int MutexType;
        /// <summary>
        /// 互斥功能
        /// </summary>
        public string MutexFunction;
        /// <summary>
        /// 不互斥功能
        /// </summary>
        public string NotMutexFunction;
    }
}
