/*
 * Finds an organization's enterprise record, first in the cache and otherwise through the server
 * lookup. It then asks PackageBE for the light app package that matches the caller's current
 * version and the enterprise's versions. Generator turns the package's access path into a
 * semicolon-separated URL string, whose first two parts become the Android and iOS links. Every
 * outcome is returned as Result JSON: TPCL200 with the URLs, TPCL404 when no enterprise is found,
 * or TPCL500 with the exception message.
 */
using System;
using System.Linq;
using Ufida.T.EAP.Package.Interface;
using Ufida.T.EAP.NetJoin.DTO;
using Ufida.T.EAP.NetJoin.BE;
using Ufida.T.EAP.Package.BE;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.Package.BP
{
    public class PackageService : IPackageService
    {
        private ILog log = LogManager.GetLogger(typeof(PackageService));
        public string GetLightAppUrl(string orgid, int curVersion)
        {
            string fileUrlCfg = string.Empty;
            LightAppDTO appDTO = new LightAppDTO();

            try
            {
                var result = new Result();
                var melrilinServerBE = new MelrilinServerBE();

                log.Warn("orgid: " + orgid);
                EnterpriseInfo enterpriseInfo = NCacheManager.GetEnterpriseInfo(orgid);
                var tpServer = new TPServerDTO();
                //缓存里面没数据（初始化让数据进入缓存）
                if (enterpriseInfo == null || string.IsNullOrEmpty(enterpriseInfo.ProductVersion))
                {
                    // A cache miss, or a cached entry with no ProductVersion, goes to the server
                    // lookup, and only the first returned enterprise is written back to the cache.
                    tpServer = melrilinServerBE.GetMelrilinServerByCode(orgid);
                    if (tpServer.Enterprise.Count > 0)
                    {
                        //把数据存入缓存
                        NCacheManager.SetEnterpriseInfo(orgid, tpServer.Enterprise[0]);

                    }
                }
                else
                {
                    // On a cache hit, the cached entry goes into the new DTO's list so that both
                    // branches continue from tpServer.Enterprise.
                    tpServer.Enterprise.Add(enterpriseInfo);
                }
                log.Warn("Enterprise Count: " + tpServer.Enterprise.Count);
                if (tpServer.Enterprise.Count > 0)
                {
                    var ent = tpServer.Enterprise[0];

                    // An empty ProductVersion is replaced with a fixed default so the package
                    // lookup always gets a version string.
                    if (string.IsNullOrEmpty(ent.ProductVersion)) ent.ProductVersion = "11.600.000.0000";

                    appDTO = new PackageBE().GetLightAppUrl(curVersion, ent.MelrilinVersionNo, ent.ProductVersion);
                    log.Warn("appDTO.AccPath:" + appDTO.AccPath);
    
                    fileUrlCfg = new Generator().GenerateUrl("00000000-0000-0000-0000-000000000000", appDTO.AccPath);
                    log.Warn("downLoadUrl: " + fileUrlCfg);
                    // For example, "a;b" gives Android a and iOS b, while a string with no
                    // semicolon gives an empty iOS URL.
                    string[] allUrls = fileUrlCfg.Split(';');
                    result.Code = "TPCL200";
                    result.Data = new Interface.Body()
                    {
                        AndroidUrl = allUrls[0],
                        IOSUrl = allUrls.Length>1?allUrls[1]:"",
                        Versionno=appDTO.VersionNo
                    };
                    result.Message = string.Empty;
                    return result.ToJson();
                }
                else
                {
                    // Versionno -1 with empty URLs tells the caller that no package is available
                    // for this organization.
                    var result404 = new Result();
                    result404.Code = "TPCL404";
                    result404.Data = new Interface.Body()
                    {
                        AndroidUrl = "",
                        IOSUrl = "",
                        Versionno = -1
                    };
                    result404.Message = string.Empty;
                    return result404.ToJson();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the cache, the lookups or URL generation ends here and is
                // returned as TPCL500.
                log.Error(ex.Message);

                var result500 = new Result();
                result500.Code = "TPCL500";
                result500.Data = new Interface.Body()
                {
                    AndroidUrl = "",
                    IOSUrl = "",
                    Versionno = -1,

                };
                result500.Message = ex.Message;
                return result500.ToJson();
            }
        }
    }
}
