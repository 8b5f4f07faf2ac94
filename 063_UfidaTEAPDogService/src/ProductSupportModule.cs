/*
 * Holds the list of module names a product supports, along with a 64-bit result code.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Dog.Interface;

namespace Ufida.T.EAP.Dog.Service
{
    /// <summary>
    /// 产品授权信息返回值结构
    /// 第1部分信息
    /// </summary>
    public struct ProductSupportModule
    {
        public List<string> ModuleList;
        public Int64 RC;

    }
}
