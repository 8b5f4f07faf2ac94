/*
 * Turns a semicolon-separated pair of local package paths into download URLs built from a static
 * URL template. The constructor fills the host placeholder from configuration, and
 * GenerateLightAppUrl then fills the device and file-name placeholders for each path. An instance
 * must therefore be constructed before any URL is generated.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Ufida.T.EAP.NetJoin.BE;
namespace Ufida.T.EAP.Package.BE
{
   public class Generator
    {
       /// <summary>
       /// Shared by all instances. After the first constructor call the host placeholder is gone,
       /// so later instances keep the host configured first.
       /// </summary>
       private static string fileUrl="http://$lightapphost$/lightappsource/$device$/$filename$";
       public Generator()
       {
           //轻应用的节点
           string strLightAppHost = ConfigManager.GetInstance().GetConfig().LightAppHost;
           fileUrl = fileUrl.Replace("$lightapphost$", strLightAppHost);
       }

         /// <summary>
        /// 生成安装包地址
        /// </summary>
        /// <param name="applicationType"></param>
        /// <param name="accPath"></param>
        /// <returns></returns>
       public string GenerateUrl(string applicationType ,string accPath)
        {
            // Both branches return GenerateLightAppUrl(accPath), so applicationType does not
            // change the result.
            if (string.Compare(applicationType, "BF4CEB13-C18C-46BB-8099-A3DF00DEB2B1", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return GenerateLightAppUrl(accPath); 
            }
            else
            {
                return GenerateLightAppUrl(accPath);
               
            }
            
        }
        /// <summary>
        /// 轻应用安装包
        /// </summary>
        /// <param name="accPath"></param>
        /// <returns></returns>
        private string GenerateLightAppUrl(string accPath) {
            StringBuilder sb = new StringBuilder();
            string[] downUrls = accPath.Split(';');
            // Input without a semicolon yields just ";". Parts after the second are ignored.
            if (downUrls.Length > 1)
            {
                // A path missing on disk leaves its slot empty but keeps the separator. For
                // example, if only the second file exists the result is ";" followed by the ios
                // URL.
                if (File.Exists(downUrls[0]))
                {
                    FileInfo fi2 = new FileInfo(downUrls[0]);
                    // The first part is the android package and only its file name is used: a path
                    // ending in app.apk gives the template with device android and file name
                    // app.apk.
                    string url = fileUrl.Replace( "$device$", "android");
                    url = url.Replace( "$filename$", fi2.Name);
                    sb.Append(url);
                }
                sb.Append(";");
                if (File.Exists(downUrls[1]))
                {
                    FileInfo fi2 = new FileInfo(downUrls[1]);
                     string url = fileUrl.Replace( "$device$", "ios");
                     url = url.Replace( "$filename$", fi2.Name); 
                    sb.Append(url);
                }
                return sb.ToString();
            }
            return ";";
        }

    }
}
