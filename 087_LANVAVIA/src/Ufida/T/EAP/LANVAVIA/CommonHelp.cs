using System.Web;
namespace Ufida.T.EAP.LANVAVIA
{
    /// <summary>
    /// 公共类
    /// </summary>
    public class CommonHelp
    {
        /// <summary>
        /// 为字符串用户设置UserImage文件夹的绝对路径
        /// </summary>
        /// <returns>返回 绝对路径</returns>
        public static string GetWebRootImages()
        {
            // The path is resolved relative to the current request, so the folder found depends on
            // the page calling it.
            return HttpContext.Current.Server.MapPath("../UserImages");
        }
    }


}
