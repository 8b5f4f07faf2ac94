/*
 * Declares two plain data structures. SenseData lays its strings out as fixed-size inline
 * character buffers for unmanaged interop. HashValue_st groups a serial number, the current date,
 * an authorization time and a rights string as inputs for a hash computation.
 */
using System.Text;
using Ufida.T.EAP.Dog.Interface;

namespace Ufida.T.EAP.Dog.Service
{
    public struct SenseData
    {
        /// <summary>
        /// ByValTStr with SizeConst reserves exactly that many characters inline, including the
        /// terminating null. Longer values are truncated when marshalled, and changing a size or
        /// the field order shifts the native layout.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 50)]
        public string S4Id;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 20)]
        public string Barcode;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 512)]
        public string Customer;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string ProCode;
    }

    /// <summary>
    /// 哈希计算参数
    /// </summary>
    public struct HashValue_st
    {
        /// <summary>
        /// 序列号,20字节长
        /// </summary>
        public System.Text.StringBuilder ProductNo; 

        /// <summary>
        /// 当前日期
        /// </summary>
        public short CurDate; 

        /// <summary>
        /// 授权时间
        /// </summary>
        public int nAuth; 

        /// <summary>
        /// （产品，模块）组合标志串,最多支持4K；如：主模块和内置工具
        /// </summary>
        public System.Text.StringBuilder Rights; 
    }
}
