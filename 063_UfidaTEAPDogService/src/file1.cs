using System.Collections.Generic;
using Ufida.T.EAP.Dog.Interface;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.EAP.Dog.Service
{
    /// <summary>
    /// 产品授权信息返回值结构
    /// 第2部分信息
    /// </summary>
    public struct ProductAuth
    {
        public string SenseId;           //Sense Id
        public string Barcode;       //锁中 Barcode
        public string Customer;       //锁中 客户名
        public string Agent;       //锁中 代理商名
        public string Rights;        //锁中 所有权限
        public bool HasDog;    //是否有锁
        public bool bIsNewDog;    //是否新锁
        public long RC;
        /// <summary>
        /// Null in a default-initialized struct, so check it before iterating.
        /// </summary>
        public List<ModuleAuth> ProductAuthList;
    }

    /// <summary>
    /// One entry of ProductAuthList, holding a module name and its authorization value.
    /// </summary>
    public struct ModuleAuth
    {
        public string name;
        public long auth;
    }
}
