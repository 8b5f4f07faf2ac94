/*
 * Reads licence data from hardware locks attached to the machine through the native GetSenseData
 * call, picks one lock whose product code matches the supported product, and publishes its fields
 * in the static m_ProductAuth. ReadInfo retries ReadInfo_Internal until a lock is accepted. Each
 * attempt rebuilds m_ProductSupportModule, queries the locks, and chooses one. A lock whose code
 * contains "24" is taken first. Otherwise a lock is chosen whose RC value, parsed by GetAuth,
 * equals the configured RC and whose code contains one of the listed module strings. ParseCustomer
 * and ParseAgent split the lock's customer field around "WI@".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dog.Interface;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Ufida.T.EAP.Dog.Service
{
    /// <summary>
    /// All state is static, so every caller shares the single m_ProductAuth result and whichever
    /// read last wrote it.
    /// </summary>
    public class ReadHardDog
    {
        #region 寻求对外接口

        /// <summary>
        /// 产品许可授权相关内容，此类外部不可以直接使用，自用
        /// </summary>
        public static List<ProductSupportModule> m_ProductSupportModule = new List<ProductSupportModule>();
        /// <summary>
        /// 最大读锁狗尝试次数
        /// </summary>
        private readonly static int MaxReadCount = 3;

        /// <summary>
        /// 产品许可授权相关内容，需要外部直接使用请使用此变量
        /// </summary>
        public static ProductAuth m_ProductAuth = new ProductAuth();

        #endregion

        #region 寻求密码锁的接口

        /// <summary>  
        /// 搜索计算机上连接的锁
        /// </summary>  
        /// <param name="SenseData">获取设备端锁数据数组</param>
        /// <returns>如果执行成功返回值为搜索到的锁的数量，反则返回0</returns>  
        [DllImport("US80SGV.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetSenseData([In, Out]SenseData[] SenseData);

        #endregion

        /// <summary>
        /// 初始化支持的产品，
        /// 如果要添加新的支持的产品故事，需要增加产品授权码到 ProductSupportModule.RC 中
        /// 并将此产品涉及的模块加入到ModuleList中
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitProductSupportModule()
        {
            // Only one product entry is built; the lock's RC must equal this value and its product
            // code must contain one of these module strings.
            ProductSupportModule m_ConfigPsm = new ProductSupportModule();
            m_ConfigPsm.RC = 208;
            m_ConfigPsm.ModuleList = new List<string>();
            m_ConfigPsm.ModuleList.Add(@"10");	//01-核心Core
            m_ConfigPsm.ModuleList.Add(@"12");	//02-工业企业管理Industry
            m_ConfigPsm.ModuleList.Add(@"13");  //03-玻璃行业Glass
            m_ConfigPsm.ModuleList.Add(@"14");
            m_ConfigPsm.ModuleList.Add(@"15");  //05-航天行业Aero
            m_ConfigPsm.ModuleList.Add(@"16");
            m_ConfigPsm.ModuleList.Add(@"17");
            m_ConfigPsm.ModuleList.Add(@"18");
            m_ConfigPsm.ModuleList.Add(@"19");  //09-纺织行业Textile
            m_ConfigPsm.ModuleList.Add(@"1A");  //10-陶瓷行业Ceramix
            m_ConfigPsm.ModuleList.Add(@"1O");  //25-科技行业Technology
            m_ConfigPsm.ModuleList.Add(@"1S");
            m_ConfigPsm.ModuleList.Add(@"1U");	//29-石化行业
            m_ConfigPsm.ModuleList.Add(@"1V");	//30-核电行业NuclearPower
            m_ConfigPsm.ModuleList.Add(@"1W");	//31-通用制造行业GeneralPurposeManufacturing
            m_ConfigPsm.ModuleList.Add(@"1F");
            m_ConfigPsm.ModuleList.Add(@"1G");
            m_ConfigPsm.ModuleList.Add(@"1L");
            m_ConfigPsm.ModuleList.Add(@"1H");
            m_ConfigPsm.ModuleList.Add(@"1I");
            m_ConfigPsm.ModuleList.Add(@"1M");	//22-应用集成64Bit测试赠送
            m_ConfigPsm.ModuleList.Add(@"1I");

            // Clearing first means repeated calls from each read attempt leave exactly one entry
            // instead of piling up copies.
            m_ProductSupportModule.Clear();
            m_ProductSupportModule.Add(m_ConfigPsm);
        }

        /// <summary>
        /// 开始读硬件锁并解析
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadInfo()
        {
            // The bound is inclusive, so with MaxReadCount 3 there are up to four attempts.
            for (int i = 0; i <= MaxReadCount; i++)
            {
                ReadInfo_Internal();

                //如果找到了 就停止
                if (m_ProductAuth.HasDog)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 开始读硬件锁并解析
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReadInfo_Internal()
        {
            // The supported-module list is rebuilt on every attempt before it is matched.
            InitProductSupportModule();
            SenseData[] m_CurSenseData = new SenseData[5];
            // The native call fills the five-slot array; only the first retNum entries are
            // examined below.
            int retNum = GetSenseData(m_CurSenseData);
            int retInt = -1;
            bool specialFlg = false;
            // 加了一个特殊锁,先读取特殊锁
            for (int i = 0; i < retNum; i++)
            {
                // The first lock whose code contains "24" wins and skips the RC and module
                // matching entirely.
                if (m_CurSenseData[i].ProCode.Contains("24"))
                {
                    specialFlg = true;
                    retInt = i;
                    break;
                }
            }

            if (!specialFlg)
            {
                //便利模块支持的产品有哪些,并且对应硬件锁的模块,有正在运行的产品的话 双循环 O n^2
                foreach (ProductSupportModule psm in m_ProductSupportModule)
                {
                    for (int i = 0; i < retNum; i++)
                    {
                        //已经确定产品类型,开始计算支持的模块
                        if (GetAuth(m_CurSenseData[i].ProCode, "RC") == psm.RC)
                        {
                            foreach (string strModule in psm.ModuleList)
                            {
                                //已经确定有支持的产品,开始寻找支持的模块
                                if (m_CurSenseData[i].ProCode.Contains(strModule))
                                {
                                    retInt = i;
                                    break;
                                }
                            }

                            // Stops at the first lock that matched a module, so lock order from
                            // the native call decides ties.
                            if (retInt != -1)
                                break;
                        }
                    }
                    //已经确定所有支持
                    if (retInt != -1)
                        break;
                }

            }

            if (retInt != -1)
            {
                m_ProductAuth.SenseId = m_CurSenseData[retInt].S4Id;
                m_ProductAuth.Barcode = m_CurSenseData[retInt].Barcode;
                // Customer and Agent are both derived from the same Customer field, split around
                // "WI@".
                m_ProductAuth.Customer = ParseCustomer(m_CurSenseData[retInt].Customer);
                m_ProductAuth.Agent = ParseAgent(m_CurSenseData[retInt].Customer);
                m_ProductAuth.Rights = m_CurSenseData[retInt].ProCode;
                m_ProductAuth.RC = GetAuth(m_CurSenseData[retInt].ProCode, "RC");
                m_ProductAuth.HasDog = true;
            }
            else
            {
                // With no accepted lock every field is reset, so stale data from an earlier
                // successful read does not survive.
                m_ProductAuth.SenseId = "";
                m_ProductAuth.Barcode = "";
                m_ProductAuth.Customer = "";
                m_ProductAuth.Agent = "";
                m_ProductAuth.Rights = "";
                m_ProductAuth.RC = 1;
                m_ProductAuth.HasDog = false;
            }
            System.Console.WriteLine(m_ProductAuth.HasDog);
            System.Console.WriteLine(m_ProductAuth.Rights);
        }

        /// <summary>
        /// 获取授权码
        /// </summary>
        /// <param name="szRights"></param>
        /// <param name="PNo"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetAuth(string szRights, string PNo)
        {
            // Returns 0 when the code is null or empty or lacks the key.
            if (string.IsNullOrEmpty(szRights) || !szRights.Contains(PNo))
            {
                return 0;
            }
            int importNum = szRights.IndexOf(PNo);
            // From the first occurrence of the key to the end of the code.
            string strEnd = szRights.Substring(importNum);
            // The value ends at the first '#', else the first '$', else the string end.
            int endNum = strEnd.IndexOf("#");
            if (endNum == -1)
            {
                endNum = strEnd.IndexOf("$");
            }
            if (endNum == -1)
            {
                endNum = strEnd.Length;
            }

            // Skips three characters, the key plus one separator for a two-letter key. Example:
            // "RC=208#X" gives endNum 6 and Substring(3, 3) = "208".
            string strAuth = strEnd.Substring(3, endNum - 3);
            // Non-numeric text here throws FormatException, and ReadInfo_Internal does not catch
            // it.
            return int.Parse(strAuth);
        }

        /// <summary>
        /// 分解客户信息
        /// </summary>
        /// <param name="szName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ParseCustomer(string szName)
        {
            if (string.IsNullOrEmpty(szName) || !szName.Contains("WI@"))
            {
                // Without the marker the whole name is returned unchanged, null or empty included.
                return szName;
            }
            // Starts one character past the marker's index. Example: "abcWI@xyz" returns "I@xyz".
            return szName.Substring(szName.IndexOf("WI@") + 1);
        }

        /// <summary>
        /// 分解渠道商信息
        /// </summary>
        /// <param name="szName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ParseAgent(string szName)
        {
            if (string.IsNullOrEmpty(szName) || !szName.Contains("WI@"))
            {
                // Without the marker there is no agent, so an empty string is returned.
                return "";
            }
            // Text before the marker. Example: "abcWI@xyz" returns "abc".
            return szName.Substring(0, szName.IndexOf("WI@"));
        }
    }

}
