/*
 * Picks the light-app package to offer a client from a static list of package entries loaded from
 * the database for a product version. GetLightAppUrl holds a lock, loads the list when it is
 * empty, and asks GetLatestApp for the entry with the highest client number whose required server
 * version is not above the caller's. If that finds nothing, it loads again and retries once.
 * CompareVersion compares versions part by part, and for one application type only the first four
 * parts of the stored version code are kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.MDD.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dal.Common;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Dal.Querys;
using System.Data;
using Ufida.T.EAP.NetJoin.DTO;
using Ufida.T.EAP.DTO;
using System.Security.Cryptography;
using Ufida.T.EAP.NetJoin.Interface;


namespace Ufida.T.EAP.Package.BE
{
    public class PackageBE
    {
        //日志服务
        private ILog log = LogManager.GetLogger(typeof(PackageBE));
        /// <summary>
        /// Shared by every instance and every caller, whatever product version they pass. It is
        /// read, sorted and appended to only from GetLightAppUrl while dtoListLock is held.
        /// </summary>
        private static List<LightAppDTO> dtoList=new List<LightAppDTO>();
        private static readonly object dtoListLock = new object();
        /// <summary>
        /// Filled from the channel configuration by the first instance, then reused by every later
        /// instance.
        /// </summary>
        private static string dataSource = string.Empty;
        private INetJoinChannel channelSrv = Aop.ServiceFactory.getService<INetJoinChannel>();
       
        public PackageBE()
        {
            if (string.IsNullOrEmpty(dataSource))
            {
                dataSource = channelSrv.GetConfig().CldServer.DataBase;

            }

        }

        /// <summary>
        /// Returns a fresh LightAppDTO when nothing matches, even after reloading.
        /// </summary>
        public LightAppDTO GetLightAppUrl(int lightAppVersionNo, string melrilinServerVersionNo,string productVersion)
        {
            lock (dtoListLock)
            {
            // Only an empty list triggers this load, so the entries come from the productVersion
            // of whichever call first found the list empty.
            if (dtoList.Count < 1)
            {
                LoadLightPatchDTO(productVersion);
            }
            //如果没找到，证明有可能出现数据源变更了，导致缓存没有数据，需要清空重建

            LightAppDTO lightAppDto = GetLatestApp(lightAppVersionNo, melrilinServerVersionNo);
            // A VersionNo below 1 counts as no match and triggers one reload followed by one more
            // lookup.
            if (lightAppDto.VersionNo < 1)
            {
                LoadLightPatchDTO(productVersion);
                lightAppDto = GetLatestApp(lightAppVersionNo, melrilinServerVersionNo);
            }
            return lightAppDto;
            }

        }

        /// <summary>
        /// 获取最新的轻应用安装包
        /// </summary>
        private LightAppDTO GetLatestApp(int lightAppVersionNo, string melrilinServerVersionNo)
        {
            // Sorting by VersionNo descending makes First() pick the highest client number in each
            // filter. Example: with entries (5, "12.0") and (4, "11.9") and server "11.10", the
            // result is 4. With server "11.5" no entry is at or below it, so the second filter
            // returns 5.
            if (dtoList.Count > 0)
            {
                //版本降序
                Reverser<LightAppDTO> revers = new Reverser<LightAppDTO>(new LightAppDTO(), "VersionNo", ReverserInfo.Direction.DESC);
                dtoList.Sort(revers);

                // Version strings are compared part by part, numerically: "11.10" sorts after "11.9".
                IEnumerable<LightAppDTO> dt = dtoList.Where(v => CompareVersion(v.MelrilinVersionNo, melrilinServerVersionNo) <= 0);
                if (dt.Count() > 0)
                {
                    return dt.First();
                }
                GetReleaseVersion(melrilinServerVersionNo);
                dt=dtoList.Where(v => CompareVersion(v.MelrilinVersionNo, melrilinServerVersionNo) > 0);
                if (dt.Count() > 0)
                {
                    return dt.First();
                }

            }
            return new LightAppDTO();
           }

        /// <summary>
        /// 3000，3010支持轻应用的基础，所以此版本开始有轻应用安装包
        /// </summary>
        private void LoadLightPatchDTO(string productVersion) {

            // The query runs between beginTransaction and commit on a user-control session. The
            // session is closed in finally even when the query or the row mapping throws.
            DBSession ctrldbSession = DBSessionFactory.getUserCtrlTranSession(dataSource);
            LightAppDTO appDTO = new LightAppDTO();
            try
            {

                // Single quotes in productVersion are doubled. A null productVersion is queried as
                // an empty string.
                string strProductVersion = "select A.Code,A.Name,A.ClientNo,A.AccPath,A.ApplicationType,A.PublishState,B.Code as ProductVersion from EAP_UserDefineArticleDTO_0002 A inner join EAP_UserDefineArticleDTO_0001 B on  a.idClass=b.id where B.Code='" + (productVersion ?? string.Empty).Replace("'", "''") + "'";
                ctrldbSession.beginTransaction();
                DataTable dtProductVersion = ctrldbSession.findDataTable(strProductVersion);
                ctrldbSession.commit();
               
                foreach (DataRow row in dtProductVersion.Rows)
                {
                    appDTO = new LightAppDTO();
                    appDTO.MelrilinVersionNo = GetMainProductVersion(row["ApplicationType"].ToString(),row["Code"].ToString());
                    // A DBNull ClientNo makes Convert.ToInt32 throw InvalidCastException, which is
                    // logged and rethrown.
                    appDTO.VersionNo = Convert.ToInt32( row["ClientNo"]);
                    appDTO.AccPath = row["AccPath"].ToString();
                    // Appends to the shared list and removes no existing entries.
                    dtoList.Add(appDTO);
                }
                dtProductVersion.Clear();
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                throw e;
            }
            finally
            {
                ctrldbSession.close();
            }
        }
        /// <summary>
        /// Returns a negative, zero or positive value. Missing parts count as "0", so "11.9" equals
        /// "11.9.0". Parts that parse as numbers on both sides compare numerically ("10" is above
        /// "9"); other parts compare as case-insensitive ordinal text. Null counts as empty, and an
        /// empty part compares as text, so "" sorts before "0".
        /// </summary>
        private static int CompareVersion(string a, string b)
        {
            string[] pa = (a ?? string.Empty).Split('.');
            string[] pb = (b ?? string.Empty).Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                string sa = i < pa.Length ? pa[i].Trim() : "0";
                string sb = i < pb.Length ? pb[i].Trim() : "0";
                long na, nb;
                int c = (long.TryParse(sa, out na) && long.TryParse(sb, out nb)) ? na.CompareTo(nb) : string.Compare(sa, sb, StringComparison.OrdinalIgnoreCase);
                if (c != 0) return c;
            }
            return 0;
        }

        /// <summary>
        /// 一个产品存在N个版本
        /// </summary>
        /// <param name="versionCode"></param>
        /// <returns></returns>
        private string GetMainProductVersion(string applicationType,string versionCode)
        {
            if (string.Compare(applicationType, "BF4CEB13-C18C-46BB-8099-A3DF00DEB2B1", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string[] versionParts = versionCode.Split('.');
                if (versionParts.Length < 5)
                {
                    return versionCode;
                }
                return versionParts[0] + "." + versionParts[1] + "." + versionParts[2] + "." + versionParts[3];
            }
            return versionCode;
        }

        private string GetReleaseVersion(string versionCode)
        {
            string strReleaseVersion = string.Empty;
            // Both "11.6.1.0.2" and "11.6.1" give "11.6000.0000", the second part followed by
            // "000.0000". Fewer than two parts give a fixed default.
            string[] versionParts = versionCode.Split('.');
            if (versionParts.Length >= 5)
            {
                strReleaseVersion = versionParts[0] + "." + versionParts[1] + "000.0000";
            }
            else if (versionParts.Length < 2)
            {
                strReleaseVersion = "11.600.000.0000";
            }
            else
            {
                strReleaseVersion = versionParts[0] + "." + versionParts[1] + "000.0000";
            }
            return strReleaseVersion;
        }

    }


}
