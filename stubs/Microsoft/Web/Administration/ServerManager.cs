// Stand-in for IIS's Microsoft.Web.Administration.ServerManager: the configuration lives in one local file, the path from the
// setting IIS_APPLICATIONHOST_CONFIG, by default applicationHost.config beside the program.
using System;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ServerManager : IDisposable
    {
        private readonly string path;
        private readonly XDocument document;

        public ServerManager()
        {
            path = Environment.GetEnvironmentVariable("IIS_APPLICATIONHOST_CONFIG");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applicationHost.config");
            document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("configuration"));
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(document.Root, null);
        }

        /// <summary>The settings of a site's application, kept under a location tag for "site/path".</summary>
        public Configuration GetWebConfiguration(string siteName, string virtualPath)
        {
            return new Configuration(document.Root, siteName + "/" + virtualPath.Trim('/'));
        }

        public void CommitChanges()
        {
            document.Save(path);
        }

        public void Dispose()
        {
        }
    }
}
