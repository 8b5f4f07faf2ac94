/*
 * Keeps published application records in an in-process memory cache so installs can be found
 * without a query. Set files each record under a key built from product ID and version, in a
 * Hashtable that has one slot per publish status for common installs and a topic-keyed sub-table
 * for forced installs. UpdateIssue caches the issue rows of applications with one fixed publish
 * status. FindCommonApp checks whether either certificate ID appears in those rows to choose which
 * common-install slot GetCommonInstallApp returns. Readers and Set work on a shallow Clone of the
 * cached Hashtable, and writers store their table back with SetMemoryCache.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal.Common;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Dal.Querys;
namespace Ufida.T.EAP.Package.BE
{
    public class PackageCache
    {
        private static ILog logService = LogManager.GetLogger(typeof(PackageCache));
        /// <summary>
        /// 正式与发布页面的KEY
        /// </summary>
        public const string Beat_KEY = "41CD3C29-E2E5-41B0-849B-E6193D7326A1";

        public const string Release_KEY = "1EBBEA20-52C9-4D4B-A656-DF277E226809";
        /// <summary>
        /// These are slot keys inside each package Hashtable. The Force_KEY slot holds a
        /// sub-Hashtable keyed by lower-cased topic, not a record.
        /// </summary>
        public const string Force_KEY = "8D0F3B52-6A47-4C1E-9B2D-5E7A1C93F604";
        public const string PackageSubKey = "60A350D9-6115-4E38-B719-D274DA27FADE";
        /// <summary>
        /// Compared with a record's publishstatus and InstallType, ignoring case. A record matching
        /// none of these is not stored, but the table is still written back.
        /// </summary>
        private const string RELEASE = "F6E617A3-C420-4324-B8A6-A33A00BF721A";
        private const string BEAT = "64FBB4B4-7122-4710-8FA4-A3380114D2C3";

        private const string FORCEINSTALL = "6C431DA0-8866-4FA0-9F66-A3380114BBC6";
        private const string COMMONINSTALL = "0DB1FF25-D720-41A1-AC76-A33A00BF45B5";

        /// <summary>
        /// Used both as the memory-cache key and as the key of the DataTable inside the cached
        /// Hashtable.
        /// </summary>
        private const string ISSUEKEY = "BF180CD2-3AC5-40F0-B6AC-2CEEABF01492";
        #region 设置公网的缓存
        public void Set(ApplicationDTO data)
        {
            // A record without a product ID is ignored. productversion and InstallType must be
            // non-null, or ToString throws.
            if (data.GetFieldValue("idproduct") == null)
            {
                return;
            }
            //产品ID
            string title = data.GetFieldValue("idproduct").ToString().ToLower().Trim();
            //产品版本
            string version = data.GetFieldValue("productversion").ToString().ToLower().Trim();
            //安装包的应用Key
            string key = PackageSubKey + "_" + title + "_" + version;
            //缓存
            Hashtable hs = new Hashtable();
            // The key's product ID and version were lowercased and trimmed, as GetCommonInstallApp
            // and FindForceApp also do, so "ABC " and "abc" reach the same entry.
            ICache memoryCache = CacheManager.getMemoryCache(key);
            if (CacheManager.HasCache(key))
            {
                // When the cache or the key is missing, an empty table is added first, so readers
                // find an entry even if this record is not stored.
                if (memoryCache.Contains(key))
                {
                    // Hashtable.Clone is shallow, so the Force_KEY sub-table edited below is the
                    // same object the cached table already holds.
                    hs = memoryCache[key].Clone() as Hashtable;
                }
                else
                {
                  memoryCache.Add(key,hs.Clone() as Hashtable);
                }

            }
            else
            {
                 memoryCache.Add(key, hs.Clone() as Hashtable);
            }
            string InstallType =data.GetFieldValue("InstallType").ToString();
            string publishstatus = data.GetFieldValue("publishstatus").ToString();
            //普通安装
            if (string.Compare(InstallType, COMMONINSTALL, StringComparison.OrdinalIgnoreCase) == 0)
            {
                //内测
                if (string.Compare(publishstatus, BEAT, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // A newer record for the same status replaces the older one.
                    if (hs.ContainsKey(Beat_KEY))
                    {
                        hs[Beat_KEY] = data;
                    }
                    else
                    {
                        hs.Add(Beat_KEY, data);
                    }
                }
                else if (string.Compare(publishstatus, RELEASE, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (hs.ContainsKey(Release_KEY))
                    {
                        hs[Release_KEY] = data;
                    }
                    else
                    {
                        hs.Add(Release_KEY, data);
                    }
                }
            }
            else if (string.Compare(InstallType, FORCEINSTALL, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // A missing or blank topic returns before the write-back, so the record is not
                // stored; an empty entry added above remains.
                if (data.GetFieldValue("Topic") == null)
                {
                    return;
                }
                string topic = data.GetFieldValue("Topic").ToString().ToLower().Trim();
                if (string.IsNullOrEmpty(topic))
                {
                    return;
                }
                Hashtable htsub=new Hashtable();
                if (hs.ContainsKey(Force_KEY))
                {
                    htsub = hs[Force_KEY] as Hashtable;
                }
                else
                {
                    hs.Add(Force_KEY,htsub);
                }
               htsub= hs[Force_KEY] as Hashtable;
                // The topic was lowercased and trimmed to match the lookup in FindForceApp, so
                // case does not matter.
                if (htsub.ContainsKey(topic))
                {
                    htsub[topic] = data;
                }
                else
                {
                    htsub.Add(topic,data);
                }
                hs[Force_KEY] = htsub;
            }
            //更新缓存
             memoryCache[key]=hs;
             // Replaces the package entry with the updated copy so later clones see the change.
             CacheManager.SetMemoryCache(key, memoryCache);
            
        }

        #endregion

        #region 根据ISSUE查询安装包对应的应用
        public void UpdateIssue()
        {
            //从数据库中查询
            DBSession dbSession = DBSessionFactory.getUserCtrlTranSession();
            // Loads only issues whose application has publishstatus equal to BEAT. The result
            // replaces any DataTable cached before.
            string strSql = "select IssueId,CertificateId,idApp from [EAP_Issue] where Exists( select id from eap_application where [EAP_Issue].idApp=eap_application.id and publishstatus=" + "'" + BEAT + "'" + " )";
            DataTable dtIssue = new DataTable();
            try
            {  
                 dtIssue= dbSession.findDataTable(strSql);
                dbSession.close();
            }
            catch (Exception ex)
            {
                // On failure the error is logged and passed on and nothing is cached, so the next
                // certificate lookup queries the issues again.
                dbSession.close(); 
                logService.Error(ex.Message);
                throw;
            }
            Hashtable hs = new Hashtable();
            ICache memoryCache = CacheManager.getMemoryCache(ISSUEKEY);
            if (CacheManager.HasCache(ISSUEKEY))
            {
                if (memoryCache.Contains(ISSUEKEY))
                {
                    // The cache entry is a Hashtable whose single ISSUEKEY slot holds the
                    // DataTable.
                    hs = memoryCache[ISSUEKEY].Clone() as Hashtable;
                }
            }
            else
            {
                memoryCache.Add(ISSUEKEY, hs.Clone() as Hashtable);
            }
            if (hs.ContainsKey(ISSUEKEY))
            {
                hs[ISSUEKEY] = dtIssue;
            }
            else
            {
                hs.Add(ISSUEKEY, dtIssue);
            }
            // The cache object is fetched again before the write.
            memoryCache=CacheManager.getMemoryCache(ISSUEKEY);
            memoryCache[ISSUEKEY] = hs;
            CacheManager.SetMemoryCache(ISSUEKEY, memoryCache);
        }

        #region 按照证书ID值查询应用
        /// <summary>
        /// 按照证书ID值查询应用
        /// </summary>
        /// <param name="productid"></param>
        /// <param name="version"></param>
        /// <param name="certificateId"></param>
        /// <returns></returns>
        public ApplicationDTO FindCommonApp(string productid, string version,string certificateId,string certificateId2)
        {
            Hashtable hs = new Hashtable();
            ICache memoryCache = CacheManager.getMemoryCache(ISSUEKEY);
            if (CacheManager.HasCache(ISSUEKEY))
            {
                if (memoryCache.Contains(ISSUEKEY))
                {
                    hs = memoryCache[ISSUEKEY].Clone() as Hashtable;
                }
            }
            else
            {
                // Runs only when no cache exists for ISSUEKEY; the cache is then read again below.
                UpdateIssue();
            }
             memoryCache = CacheManager.getMemoryCache(ISSUEKEY);
             if (memoryCache.Contains(ISSUEKEY))
             {
                 hs = memoryCache[ISSUEKEY].Clone() as Hashtable;
             }
            DataTable dtIsuue= hs[ISSUEKEY] as DataTable;
            
            // Each certificate ID is matched as a substring, with single quotes doubled. A null or
            // empty ID gives the pattern '%%', which matches every row with a non-null
            // CertificateId, so any cached issue row selects Beat_KEY.
            DataRow[] rows = dtIsuue.Select(" CertificateId like " + "'%" + (certificateId ?? string.Empty).Replace("'", "''") + "%'" + " or " + "CertificateId like " + "'%" + (certificateId2 ?? string.Empty).Replace("'", "''") + "%'" + " ");
           
            if (rows.Length > 0)
            {
                // Any matching issue row selects the Beat_KEY record; otherwise the Release_KEY
                // record is returned.
                return GetCommonInstallApp(productid, version,PackageCache.Beat_KEY);
            }
            else
            {
                return GetCommonInstallApp(productid, version, Release_KEY);
            }

        }
        #endregion

        #region 获取普通安装对应的应用KEY
        /// <summary>
        /// 获取普通安装对应的应用ID
        /// </summary>
        /// <param name="productid"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        private ApplicationDTO GetCommonInstallApp(string productid, string version, string key)
        {

            string title = productid.ToLower().Trim();
            version = version.Trim().ToLower();

            //安装包的应用Key
            string packagekey = PackageSubKey + "_" + title + "_" + version;
            ApplicationDTO appDto = new ApplicationDTO();
            Hashtable hs = new Hashtable();
            ICache memoryCache = CacheManager.getMemoryCache(packagekey);
            if (CacheManager.HasCache(packagekey))
            {
                if (memoryCache.Contains(packagekey))
                {
                    hs = memoryCache[packagekey].Clone() as Hashtable;
                }

            }
            else
            {

                // With no cache for the package key, and likewise when the slot is empty, an empty
                // new ApplicationDTO is returned.
                return appDto;
            }
            if (hs.ContainsKey(key))
            {
                appDto = hs[key] as ApplicationDTO;
            }
            return appDto;
        } 
        #endregion
        #endregion

        #region 强制安装应用
        public ApplicationDTO FindForceApp(string productid, string version, string topicId)
        {
            // Product ID, version and topic are normalized as Set does, so cased or padded input
            // still matches.
            string topic = topicId.ToString().ToLower().Trim();
            version = version.Trim().ToLower();
            string title = productid.ToLower().Trim();
            //安装包的应用Key
            string packagekey = PackageSubKey + "_" + title + "_" + version;
            ApplicationDTO appDto = new ApplicationDTO();

            Hashtable hs = new Hashtable();
            ICache memoryCache = CacheManager.getMemoryCache(packagekey);
            // Only Contains is checked here. A missing package, Force_KEY slot or topic yields an
            // empty new ApplicationDTO.
            if (memoryCache.Contains(packagekey))
            {
                hs = memoryCache[packagekey].Clone() as Hashtable;
            }
            Hashtable htSub = new Hashtable();
            if (hs.ContainsKey(Force_KEY))
            {
                htSub = hs[Force_KEY] as Hashtable;
            }
            if (htSub.ContainsKey(topic))
            {
                appDto = htSub[topic] as ApplicationDTO;
            }
            return appDto;
        } 
        #endregion
    }
}
