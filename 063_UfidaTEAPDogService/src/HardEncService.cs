/*
 * Answers licence queries for the product from a hardware key, through the shared static Hashtable
 * cache of HashValue_st entries keyed by product or rights strings. The static constructor starts
 * one background loop that calls timerCallback every five seconds; it rereads the key through
 * ReadHardDog and, when the key appears or disappears or the cache is empty, clears the cache and
 * rebuilds it with SetHaveCacheInfo or SetNoCacheInfo. The instance query methods first call
 * FirstCheckDog, so the cache is filled before the first lookup. They then read cache entries
 * under cache.SyncRoot, falling back to ReadHardDog.m_ProductAuth or fixed defaults. CheckFile and
 * IsPirateVer also call native DLL entry points.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Reflection;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Dog.Interface;

namespace Ufida.T.EAP.Dog.Service
{
    /// <summary>
    /// 加密锁服务类
    /// </summary>
    public partial class HardEncService : IDogService
    {
#pragma warning disable
        /// <summary>
        /// Keys are strings from the string table or product numbers, and values are boxed
        /// HashValue_st structs. Compound check-then-read steps lock SyncRoot because the
        /// synchronized wrapper only guards single calls.
        /// </summary>
        static Hashtable cache = Hashtable.Synchronized(new Hashtable());   // 全局缓存
        /// <summary>
        /// HasDog as seen by the previous poll. timerCallback compares it with the fresh read to
        /// detect a key being inserted or removed.
        /// </summary>
        static bool isReadDogInfo = false;              //是否有读锁信息
        /// <summary>
        /// Cleared by FirstCheckDog after its first run, so later calls skip the synchronous read
        /// and rely on the background loop.
        /// </summary>
        static bool isFirstReadDog = true;      //第一次检测加密的标志
        /// <summary>
        /// Guards only the start-up flag below, not the cache.
        /// </summary>
        static readonly object isReadDogInfoObj = new object();
        /// <summary>
        /// Set once under isReadDogInfoObj, so only one polling loop is ever started.
        /// </summary>
        static bool isCheckTaskStarted = false;     //后台检测任务是否已启动

        /// <summary>
        /// 校验三级加密锁
        /// </summary>
        /// <param name="sPN">加密锁产品加密密钥</param>
        /// <param name="sAuthority">需要做权限判断的权限</param>
        /// <returns>0 验证成功  -7 加密锁过期  其他 验证失败</returns>
        [DllImport("SX80SGV.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SX80SGV")]
        static extern int MyTHRegister(string sPN, string sAuthority, string sBarcode);

        /// <summary>
        /// 读取Y3加密硬锁信息
        /// </summary>
        /// <returns></returns>
        [DllImport("SoftCop.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "SoftDOG")]
        public static extern int SoftDOG();

        #region 加密锁检查

        /*
         * 加密锁检测 
         * 1. 读取加密锁信息
         * 2. 根据加密锁信息判断是否存在加密锁，是否是特殊加密锁
         * 3. 从加密锁中取出注册文件
         * 4. 根据注册文件判断各类加密锁权限
         */

        #region 加密锁检查(IPortalService接口)

        /// <summary>
        /// 检测加密文件
        /// </summary>
        /// <returns>0 正常  1 加密锁过期 2 加密文件不匹配  3 产品未加密或加密数据遭到破坏</returns>
        public int CheckFile()
        {
            // Any exception, including a native DLL that cannot be loaded or whose entry point is
            // missing, falls through to the catch and yields 3.
            try
            {
                //没有加密锁时放行
                if (!this.IsHasDog(VersionTypeEnum.VersionType_Developer))
                    return 0;

                //加密锁特殊版本不需要检查加密文件
                if (this.IsTDog()) return 0;

                //普通加密锁
                string pBarcode = this.GetMyDogBarcodeString();     //获取加密锁条码
                // The key passed to the native check is the barcode with string-table entry 20
                // appended, so an empty barcode still gives a non-empty string.
                string pPN = pBarcode + Strings.StringTable.HT28L575L(20);    //加密锁产品加密密钥
                StringBuilder pAuthority = new StringBuilder(4096);      //权限对应的数值
                // The 4096-capacity builder is replaced: GetMyTHRights assigns either the cached
                // rights builder or a new one built from m_ProductAuth.Rights.
                GetMyTHRights(ref pAuthority, 4096);
                string sAuthority = pAuthority.ToString();
                int iret = -1;
                // The native result maps onto this method's codes: 0 gives 0, -7 gives 1, and any
                // other value is logged and gives 2.
                iret = MyTHRegister(pPN, sAuthority, pBarcode);

                #region 判断加密文件
                // Example: a native return of -3 skips both tests, writes the log line with "-3"
                // appended, and returns 2.
                if (iret == 0)
                    return 0;
                else if (iret == -7)
                    return 1;
                else
                {
                    Log.WriteLogtest(Strings.StringTable.HT28L575L(32) + iret.ToString());
                    return 2;
                }

                #endregion
            }
            catch (Exception)
            {
                // 加密锁异常或加密数据遭到破坏
                return 3;
            }
        }

        /// <summary>
        /// 判断该锁是否是指定的特殊锁
        /// </summary>
        /// <returns>true 验证成功指定的硬狗  false 验证失败</returns>
        public bool IsTDog()
        {
            // The rights string must be read at least once before it is searched; after the first
            // call this returns at once.
            FirstCheckDog();

            //特殊版本可以跳过检查
            return ReadHardDog.m_ProductAuth.Rights.Contains(Strings.StringTable.HT28L575L(70));
        }

        /// <summary>
        /// 破解版验证
        /// </summary>
        /// <returns></returns>
        public bool IsPirateVer()
        {
            // Only 0 from SoftDOG counts as genuine; any non-zero return, negative or positive,
            // makes this true. The call has no try block, so a load failure propagates to the
            // caller.
            int iret = -1;
            iret = SoftDOG();
            if (iret == 0) return false;
            else return true;
        }

        public bool IsValidTDog(int currentDate)
        {
            // The answer is the same as IsTDog, the special-key test on the rights string.
            return IsTDog();
        }

        #endregion

        /// <summary>
        /// 判断是否有锁
        /// </summary>
        /// <param name="versionType"></param>
        /// <returns>true 有加密锁且加密锁的有效日期符合要求  false 没有加密锁</returns>
        public bool IsHasDog(VersionTypeEnum versionType)
        {
            // The whole check-compute-store sequence runs under the lock so that concurrent
            // callers do not each recompute and overwrite the key-94 entry.
            lock (cache.SyncRoot)
            {
                FirstCheckDog();

                // A cached key-94 entry stores the verdict as nAuth 109 for present and 0 for
                // absent. This early return skips the release-time comparison further down.
                // Neither SetHaveCacheInfo nor SetNoCacheInfo writes key 94, so a rebuild by
                // timerCallback drops it and the next call recomputes.
                if (cache.Contains(Strings.StringTable.HT28L575L(94)))
                {
                    HashValue_st hs = (HashValue_st)cache[Strings.StringTable.HT28L575L(94)];
                    return (hs.nAuth == 109);
                }
                // A key is present only if ReadHardDog saw one and the term check passes. A
                // special key skips the term check entirely.
                var flag = ReadHardDog.m_ProductAuth.HasDog;
                //检查时间
                if (flag)
                {
                    if (IsTDog())
                        flag = true;
                    else
                        flag = IsServiceTermValid(versionType);
                }

                // The verdict is cached before the time comparison, so a later false from
                // CompareTimeRes is not what the cache records.
                if (flag)
                    AddCache(Strings.StringTable.HT28L575L(94), 0, 109, null);
                else
                    AddCache(Strings.StringTable.HT28L575L(94), 0, 0, null);

                //检查服务时间限制与发布时间
                if (CompareTimeRes() > 0)
                    return false;

                // Reaching here means the service time parsed to a value not earlier than the
                // release time.
                return flag;
            }
        }

        /// <summary>
        /// 取加密锁客户信息
        /// </summary>
        /// <returns></returns>
        public string GetCustomer()
        {
            // Any exception is swallowed, so callers get "" both when no customer entry exists and
            // when the lookup fails.
            try
            {
                lock (cache.SyncRoot)
                {
                    FirstCheckDog();

                    // Key 104 is written by both rebuild paths: with "agent + separator +
                    // customer" when a key is present, and with an empty builder when it is not.
                    if (cache.Contains(Strings.StringTable.HT28L575L(104)))
                    {
                        HashValue_st hs = (HashValue_st)cache[Strings.StringTable.HT28L575L(104)];
                        return hs.Rights.ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }

            return "";
        }
        #endregion

        #region 加密锁基本信息
        /// <summary>
        /// 加密锁工作站号SenseId
        /// </summary>
        /// <returns></returns>
        public string GetMyDogIDString()
        {
            // Unlike the cached lookups, this reads straight from the last ReadHardDog result
            // without taking the cache lock.
            FirstCheckDog();

            return ReadHardDog.m_ProductAuth.SenseId;
        }
        /// <summary>
        /// 加密锁条码
        /// </summary>
        /// <returns></returns>
        public string GetMyDogBarcodeString()
        {
            FirstCheckDog();

            return ReadHardDog.m_ProductAuth.Barcode;
        }
        /// <summary>
        /// 取产品编号对应的授权值
        /// </summary>
        /// <returns></returns>
        public int MyTHRight(StringBuilder PNo, short CurDate, StringBuilder cipher)
        {
            // Lookup order: an exact product-number entry wins; otherwise a special-key rights
            // string, the one SetHaveCacheInfo stores under key 114, grants 50; otherwise 0.
            lock (cache.SyncRoot)
            {
                FirstCheckDog();

                // Product-number entries come from AddAuthotorityVersion, which splits
                // "name:value" pairs. A rights string "X:3" makes MyTHRight("X") return 3.
                if (cache.Contains(PNo.ToString()))
                {
                    HashValue_st hs = (HashValue_st)cache[PNo.ToString()];
                    return hs.nAuth;
                }
                if (cache.Contains(Strings.StringTable.HT28L575L(114)))
                {
                    HashValue_st hs = (HashValue_st)cache[Strings.StringTable.HT28L575L(114)];
                    // AddCache always wraps Rights in a new StringBuilder, and a null string gives
                    // an empty builder, so entries made there never hold null Rights.
                    if (hs.Rights != null && hs.Rights.ToString().Contains(Strings.StringTable.HT28L575L(124)))
                    {
                        return 50;
                    }
                }

                return 0;
            }
        }
        /// <summary>
        /// 加密锁类型 true 试用加密锁 false 正式加密锁
        /// </summary>
        /// <returns></returns>
        public bool GetDogType()
        {
            return true;
        }
        /// <summary>
        /// 获取加密锁的服务期限（比如：20051111）
        /// </summary>
        /// <returns>返回服务期限 返回-1失败</returns>
        public int MyServiceType()
        {
            // Same fallback pattern as MyTHRight: a cached key-148 value first, then 0 for
            // special-key rights, else -1.
            lock (cache.SyncRoot)
            {
                FirstCheckDog();

                if (cache.Contains(Strings.StringTable.HT28L575L(148)))
                {
                    HashValue_st hs = (HashValue_st)cache[Strings.StringTable.HT28L575L(148)];
                    return hs.nAuth;
                }
                if (cache.Contains(Strings.StringTable.HT28L575L(114)))
                {
                    HashValue_st hs = (HashValue_st)cache[Strings.StringTable.HT28L575L(114)];
                    if (hs.Rights != null && hs.Rights.ToString().Contains(Strings.StringTable.HT28L575L(124)))
                    {
                        return 0;
                    }
                }

                return -1;
            }
        }
        /// <summary>
        /// 获取加密锁中产品的版本
        /// </summary>
        /// <returns>返回产品的版本 用四位数字表示</returns>
        public int GetProductVersion()
        {
            // The result depends only on this assembly's file version and not on the hardware key.
            Assembly asm = Assembly.GetExecutingAssembly();
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(asm.Location);
            // The major and minor product parts are formatted with the pattern in string-table
            // entry 156 and compared with two fixed entries; any other version maps to 1150.
            string samllVersionStr = string.Format(Strings.StringTable.HT28L575L(156), versionInfo.ProductMajorPart, versionInfo.ProductMinorPart);
            if (samllVersionStr == Strings.StringTable.HT28L575L(174))
            {
                return 1160;
            }
            else if (samllVersionStr == Strings.StringTable.HT28L575L(188))
            {
                return 1151;
            }
            else
            {
                return 1150;
            }
        }
        /// <summary>
        /// 获取加密锁的服务期限
        /// </summary>
        /// <returns>返回服务期限 返回20051010表示服务期限到2005年10月10日</returns>
        public string MyServiceTime()
        {
            lock (cache.SyncRoot)
            {
                FirstCheckDog();

                // A key-202 entry holds a packed date that ToDateNumber expands to a yyyymmdd
                // number before it is turned into text.
                if (cache.Contains(Strings.StringTable.HT28L575L(202)))
                {
                    HashValue_st hs = (HashValue_st)cache[Strings.StringTable.HT28L575L(202)];
                    return ToDateNumber(hs.nAuth).ToString();
                }
                if (cache.Contains(Strings.StringTable.HT28L575L(114)))
                {
                    HashValue_st hs = (HashValue_st)cache[Strings.StringTable.HT28L575L(114)];
                    if (hs.Rights != null && hs.Rights.ToString().Contains(Strings.StringTable.HT28L575L(124)))
                    {
                        // Both fallbacks return string-table entry 210, so the special-key test
                        // here does not change the result.
                        return Strings.StringTable.HT28L575L(210);
                    }
                }

                return Strings.StringTable.HT28L575L(210);
            }
        }
        /// <summary>
        /// 读取加密锁的权限
        /// </summary>
        /// <param name="pbuffer">返回加密权限 返回空表示读取失败</param>
        /// <param name="ibuffer"></param>
        /// <returns>0表示成功</returns>
        public int GetMyTHRights(ref StringBuilder pbuffer, int ibuffer)
        {
            // The first call caches the rights under key 114 with nAuth 0. Later calls return that
            // cached builder object itself, so a caller that edits pbuffer edits the cache.
            lock (cache.SyncRoot)
            {
                FirstCheckDog();

                if (cache.Contains(Strings.StringTable.HT28L575L(114)))
                {
                    HashValue_st hs = (HashValue_st)cache[Strings.StringTable.HT28L575L(114)];
                    pbuffer = hs.Rights;
                    // Every shown write of key 114 uses nAuth 0, so this return is 0 in practice.
                    return hs.nAuth;
                }

                // This is reached only when no rebuild has stored key 114, for example before the
                // rebuild or after a clear.
                pbuffer = new StringBuilder(ReadHardDog.m_ProductAuth.Rights);
                AddCache(Strings.StringTable.HT28L575L(114), 0, 0, pbuffer.ToString());
                return 0;
            }
        }
        #endregion

        #region 加密锁详细检查
        /// <summary>
        /// 统一后台读取加密锁
        /// </summary>
        /// <param name="state"></param>
        public static void timerCallback(object state)
        {
            // All exceptions, from logging, the hardware read or the rebuild, are swallowed so
            // that the endless polling loop keeps running.
            try
            {
                Log.WriteLog(Strings.StringTable.HT28L575L(216));
                // This logs HasDog from the previous read; the next call refreshes it.
                Log.WriteLog(Strings.StringTable.HT28L575L(230) + (ReadHardDog.m_ProductAuth.HasDog ? Strings.StringTable.HT28L575L(292) : Strings.StringTable.HT28L575L(278)));

                ReadHardDog.ReadInfo();
                Log.WriteLog(Strings.StringTable.HT28L575L(304) + ReadHardDog.m_ProductAuth.Rights);
                Log.WriteLog(Strings.StringTable.HT28L575L(322) + (ReadHardDog.m_ProductAuth.HasDog ? Strings.StringTable.HT28L575L(292) : Strings.StringTable.HT28L575L(278)));
                Log.WriteLog(Strings.StringTable.HT28L575L(340) + (isReadDogInfo ? Strings.StringTable.HT28L575L(292) : Strings.StringTable.HT28L575L(278)));

                // A rebuild is needed when presence changed since the last poll, for example none
                // to present, or when the cache is empty, as on the first run or after a failed
                // rebuild left nothing.
                bool hasver = isReadDogInfo != ReadHardDog.m_ProductAuth.HasDog;
                if (!hasver)
                {
                    // An empty cache forces a rebuild even when presence is unchanged, so a
                    // cleared or never-filled cache is repopulated on the next poll.
                    if (cache.Count < 1)
                        hasver = true;
                }

                Log.WriteLog(Strings.StringTable.HT28L575L(376) + (hasver ? Strings.StringTable.HT28L575L(418) : Strings.StringTable.HT28L575L(402)));
                if (hasver)
                {
                    Log.WriteLog(Strings.StringTable.HT28L575L(430) + (ReadHardDog.m_ProductAuth.HasDog ? Strings.StringTable.HT28L575L(418) : Strings.StringTable.HT28L575L(474)));
                    // Clear and repopulate happen under the same lock the query methods use, so
                    // readers never see the cache half-cleared.
                    lock (cache.SyncRoot)
                    {
                        try
                        {
                            // Clearing also drops entries added lazily by queries, such as the
                            // key-94 verdict and the key-114 rights, so they are recomputed
                            // against the new key state.
                            cache.Clear();
                            if (ReadHardDog.m_ProductAuth.HasDog)
                            {
                                SetHaveCacheInfo();

                            }
                            else
                            {
                                SetNoCacheInfo();
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // Updated after any rebuild, so the next poll compares against this read.
                isReadDogInfo = ReadHardDog.m_ProductAuth.HasDog;

                Log.WriteLog(Strings.StringTable.HT28L575L(340) + (isReadDogInfo ? Strings.StringTable.HT28L575L(292) : Strings.StringTable.HT28L575L(278)));
                Log.WriteLog(Strings.StringTable.HT28L575L(488));
            }
            catch
            {
            }
        }

        /// <summary>
        /// 无锁时，初始化缓存数据
        /// </summary>
        private static void SetNoCacheInfo()
        {
            // Every entry gets nAuth 0 except key 508, which gets -1. SetHaveCacheInfo's
            // special-key path sets key 508 to 1.
            AddCache(Strings.StringTable.HT28L575L(104), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(114), 0, 0, null);

            // Key 508 is written here and in SetHaveCacheInfo but not read in this class.
            AddCache(Strings.StringTable.HT28L575L(508), 0, -1, null);

            AddCache(Strings.StringTable.HT28L575L(516), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(524), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(532), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(540), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(548), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(556), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(564), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(572), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(580), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(588), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(596), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(604), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(612), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(620), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(628), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(636), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(644), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(652), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(660), 0, 0, null);
            AddCache(Strings.StringTable.HT28L575L(668), 0, 0, null);
        }

        /// <summary>
        /// 有锁时，初始化服务器缓存
        /// </summary>
        private static void SetHaveCacheInfo()
        {
            //加密锁客户信息
            AddCache(Strings.StringTable.HT28L575L(104), 0, 0, ReadKeyRight());
            // A special key gets fixed entries and returns early, so its rights string is not
            // split into per-product entries and the default entries are not added.
            if (ReadHardDog.m_ProductAuth.Rights.Contains(Strings.StringTable.HT28L575L(70)))//特殊狗
            {
                AddCache(Strings.StringTable.HT28L575L(508), 0, 1, null);
                // The special-key authority 50 matches the value MyTHRight grants when the base
                // rights contain entry 124.
                AddCache(Strings.StringTable.HT28L575L(676), 0, 50, null);

                //产品授权的权限列表
                AddCache(Strings.StringTable.HT28L575L(114), 0, 0, Strings.StringTable.HT28L575L(124));
                return;
            }
            // Ordinary key: the rights string is split into per-product entries first, and only
            // then are defaults filled in. That order keeps parsed values from being overwritten
            // by zero defaults.
            StringBuilder pbuffer = new StringBuilder(ReadHardDog.m_ProductAuth.Rights);
            AddAuthotorityVersion(pbuffer);

            EnsureDefaultRights();
        }

        /// <summary>
        /// 补齐缺省的权限缓存
        /// </summary>
        private static void EnsureDefaultRights()
        {
            // This key list is the same as in SetNoCacheInfo and AccountValid. Editing one list
            // without the others changes which products get default entries or count as accounts.
            AddCacheIfMissing(Strings.StringTable.HT28L575L(516));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(524));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(532));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(540));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(548));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(556));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(564));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(572));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(580));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(588));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(596));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(604));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(612));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(620));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(628));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(636));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(644));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(652));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(660));
            AddCacheIfMissing(Strings.StringTable.HT28L575L(668));
        }

        /// <summary>
        /// 缓存中没有时添加
        /// </summary>
        /// <param name="PNo"></param>
        private static void AddCacheIfMissing(string PNo)
        {
            // The existence check keeps values already parsed from the rights string; only absent
            // keys get nAuth 0.
            if (!cache.Contains(PNo))
                AddCache(PNo, 0, 0, null);
        }

        /// <summary>
        /// 添加到缓存
        /// </summary>
        /// <param name="PNo"></param>
        /// <param name="CurDate"></param>
        /// <param name="nAuth"></param>
        /// <param name="Rights"></param>
        private static void AddCache(string PNo, short CurDate, int nAuth, string Rights)
        {
            // HashValue_st is a struct, so each cache value is a boxed copy. The StringBuilder
            // fields are still shared references with anyone who reads them out.
            HashValue_st hs;
            hs.ProductNo = new StringBuilder(PNo);
            hs.CurDate = CurDate;
            hs.nAuth = nAuth;
            // A null Rights gives an empty builder, so cached Rights are never null from this
            // method.
            hs.Rights = new StringBuilder(Rights);

            // The indexer replaces any existing entry under the same key, so duplicate product
            // numbers keep the last value written.
            cache[PNo] = hs;
        }

        /// <summary>
        /// 读取服务器端加密锁数据信息
        /// </summary>
        /// <returns></returns>
        private static string ReadKeyRight()
        {
            // The string-table separator joins agent and customer; GetCustomer returns this
            // combined text.
            return ReadHardDog.m_ProductAuth.Agent + Strings.StringTable.HT28L575L(684) + ReadHardDog.m_ProductAuth.Customer;
        }

        /// <summary>
        /// 加密锁工作站号SenseId
        /// </summary>
        /// <returns></returns>
        public static string GetRSense4ID()
        {
            // Static variant that reads the last ReadHardDog result without triggering
            // FirstCheckDog.
            return ReadHardDog.m_ProductAuth.SenseId;
        }

        /// <summary>
        /// 增加权限版本信息
        /// </summary>
        /// <param name="pbuffer"></param>
        private static void AddAuthotorityVersion(StringBuilder pbuffer)
        {
            // An empty or null rights string still stores key 114 as an empty builder, so
            // GetMyTHRights later finds it instead of reading the hardware result.
            if (pbuffer == null || pbuffer.Length == 0)
            {
                AddCache(Strings.StringTable.HT28L575L(114), 0, 0, "");
                return;
            }

            string rights = pbuffer.ToString();
            AddCache(Strings.StringTable.HT28L575L(114), 0, 0, rights);//基础功能权限

            // The rights string is comma-separated "name:value" pairs. "A:3,B,C:7" caches A with
            // nAuth 3 and C with 7, and skips B because it has no colon.
            string[] rightArr = rights.Split(new char[] { ',' });
            foreach (string s in rightArr)
            {
                string[] strArr = s.Split(new char[] { ':' });
                if (strArr != null && strArr.Length > 1)
                {
                    // Int32.Parse throws on a non-numeric value. The exception leaves this method
                    // and the rest of SetHaveCacheInfo, including EnsureDefaultRights, and is
                    // swallowed by the catch in timerCallback.
                    AddCache(strArr[0], 0, Int32.Parse(strArr[1]), rights);
                }
            }
        }
        #endregion

        #region 加密授权信息转换

        /// <summary>
        /// 服务期限整型转为yyyymmdd格式的整数
        /// </summary>
        /// <param name="nAuth">整型服务期限</param>
        /// <returns>yyyymmdd格式的服务期限</returns>
        private int ToDateNumber(int nAuth)
        {
            // The packed value holds the year offset in bits 9–14 (0–63, added to 2000), the month
            // in bits 5–8 (0–15) and the day in bits 0–4 (0–31); higher bits are ignored. Example:
            // fields 10, 5 and 20 pack as 10*512+5*32+20 = 5300, and unpack as
            // 2010*10000+5*100+20.
            int nYear = ((nAuth & 0x7E00) >> 9) + 2000;
            int nMonth = ((nAuth & 480) >> 5);
            int nDay = (nAuth & 31);
            int iCurData = nYear * 10000 + nMonth * 100 + nDay;
            return iCurData;
        }

        /// <summary>
        /// 判断期限是否符合要求
        /// </summary>
        /// <param name="versionType"></param>
        /// <returns>true 符合要求  false 不符合要求</returns>
        private bool IsServiceTermValid(VersionTypeEnum versionType)
        {
            // Only result codes 102 and 208 can pass: 208 passes for any version type. 102 needs
            // the right marker for the requested type, or for Developer any account right listed
            // in AccountValid. Any other code fails.
            if (ReadHardDog.m_ProductAuth.RC == 102)
            {
                if (ReadHardDog.m_ProductAuth.Rights.IndexOf(Strings.StringTable.HT28L575L(690)) > -1 && versionType == VersionTypeEnum.VersionType_ProductB)
                {
                    return true;
                }
                else if (ReadHardDog.m_ProductAuth.Rights.IndexOf(Strings.StringTable.HT28L575L(698)) > -1 && versionType == VersionTypeEnum.VersionType_EARP)
                {
                    return true;
                }
                else if (ReadHardDog.m_ProductAuth.Rights.IndexOf(Strings.StringTable.HT28L575L(706)) > -1 && versionType == VersionTypeEnum.VersionType_DataCollector)
                {
                    return true;
                }
                else if (ReadHardDog.m_ProductAuth.Rights.IndexOf(Strings.StringTable.HT28L575L(714)) > -1 && versionType == VersionTypeEnum.VersionType_DataAnalyze)
                {
                    return true;
                }
                else if (AccountValid(ReadHardDog.m_ProductAuth.Rights) && versionType == VersionTypeEnum.VersionType_Developer)
                {
                    return true;
                }
                return false;
            }
            else if (ReadHardDog.m_ProductAuth.RC == 208)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 会计账户校验
        /// </summary>
        /// <param name="rights"></param>
        /// <returns></returns>
        private bool AccountValid(string rights)
        {
            // This is a substring search, so a listed entry that appears inside a longer right
            // name also counts as a match.
            if (rights.IndexOf(Strings.StringTable.HT28L575L(516)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(524)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(532)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(540)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(548)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(556)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(564)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(572)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(580)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(588)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(596)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(604)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(612)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(620)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(628)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(636)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(644)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(660)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(652)) > -1)
                return true;
            else if (rights.IndexOf(Strings.StringTable.HT28L575L(668)) > -1)
                return true;

            // Reached only when none of the listed entries occurs in the rights string.
            return false;

        }
        #endregion

        #region 产品服务期限与发布时间比较+

        /// <summary>
        /// 取产品发布时间 yyyymmdd
        /// </summary>
        public string GetProReleaseTime()
        {
            //发布时间
            return Strings.StringTable.HT28L575L(722);
        }

        /// <summary>
        /// 比较服务期限
        /// </summary>
        /// <returns>返回0 服务期限内 返回1 表示服务期限到期</returns>
        public int CompareTimeRes()
        {
            // Both strings must parse as integers. A service time not earlier than the release
            // time, compared as yyyymmdd numbers, gives 0. Otherwise it gives 1, which makes
            // IsHasDog report false.
            string strPorTime = GetProReleaseTime();
            // IsHasDog calls this while holding cache.SyncRoot, and MyServiceTime takes the same
            // lock again. That works because Monitor locks are reentrant on the same thread.
            string strSerTime = MyServiceTime();

            int iProTime = Int32.Parse(strPorTime);
            int iSerTime = Int32.Parse(strSerTime);
            if (iSerTime >= iProTime)
                return 0;
            return 1;
        }
        #endregion 

        #region 类成员赋值
        public HardEncService()
        {
        }

        static HardEncService()
        {
            // The double check under isReadDogInfoObj ensures that only one polling loop is
            // created.
            bool startTask = false;
            if (!isCheckTaskStarted)
            {
                lock (isReadDogInfoObj)
                {
                    if (!isCheckTaskStarted)
                    {
                        isCheckTaskStarted = true;
                        startTask = true;
                    }
                }
            }

            if (startTask)
            {
                Task.Factory.StartNew(
                      () =>
                          {
                              // The loop never ends, so it permanently occupies one pool thread.
                              while (true)
                              {
                                  timerCallback(null);
                                  // Joining the current thread with a timeout cannot succeed,
                                  // because a thread cannot end while it waits on itself, so this
                                  // simply waits 5000 ms between polls.
                                  Thread.CurrentThread.Join(5000);
                              }
                          });
            }
        }
        #endregion

        #region  Protected

        /// <summary>
        /// 首次检测加密锁及进程启动后重新初始化检测
        /// </summary>
        private static void FirstCheckDog()
        {
            // The flag is plain and read without the lock, so two first calls at once can both run
            // the read below. Each run refreshes the same state.
            if (!isFirstReadDog)
                return;

            // Reading here, before timerCallback, makes the first lookup synchronous.
            // timerCallback then reads again and, because the cache is empty, fills it.
            ReadHardDog.ReadInfo();
            timerCallback(null);
            isFirstReadDog = false;
        }
        #endregion
#pragma warning restore
    }
}
