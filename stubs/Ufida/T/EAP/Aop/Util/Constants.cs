// Stand-in for the platform's constants (Ufida.T.EAP.Aop.Util.Constants): the service configuration file that a server
// process names before it starts (the stand-in's server finds services by reflection, not by this file).
namespace Ufida.T.EAP.Aop.Util
{
    public static class Constants
    {
        public static string ServiceConfigFile;

        /// <summary>The web program's address: that of the current request.</summary>
        public static System.Uri WebUri
        {
            get { return System.Web.HttpContext.Current.Request.Url; }
        }

        public static string GetWebIP()
        {
            return WebUri.Host;
        }

        public static int GetWebPort()
        {
            return WebUri.Port;
        }

        /// <summary>The site's virtual path, "" at the root.</summary>
        public static string GetVirtualPath()
        {
            return System.Web.HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/');
        }

        /// <summary>The path of a file given relative to the program's folder (the site root for the web program).</summary>
        public static string getAbsolutePath(string path)
        {
            return System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('/', '\\'));
        }
    }
}
