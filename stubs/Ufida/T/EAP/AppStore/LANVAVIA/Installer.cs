// Stand-in for the app store's package installer (Ufida.T.EAP.AppStore.LANVAVIA.Installer): an app's package (a zip) is fetched
// from the address given into App/SetupFiles/<appID>.zip; installing unpacks it into <site>/<prefix>/<appID>/ (the folder whose
// <appID>.app.xml marks the app as set up); uninstalling removes that folder, deleting removes the package.
using System.IO;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using Ufida.T.EAP.AppBase;

namespace Ufida.T.EAP.AppStore.LANVAVIA
{
    public class Installer
    {
        public string InstallFromUrl(string appID, string url)
        {
            string package = DownloadApp(appID, url);
            new FastZip().ExtractZip(package, AppFolder(appID), null);
            return string.Empty;
        }

        public string UpgradeFromUrl(string appID, string url)
        {
            return InstallFromUrl(appID, url);
        }

        /// <summary>Fetches the package; returns where it was put.</summary>
        public string DownloadApp(string appID, string url)
        {
            string package = PackagePath(appID);
            Directory.CreateDirectory(Path.GetDirectoryName(package));
            using (WebClient client = new WebClient())
                client.DownloadFile(url, package);
            return package;
        }

        public void UninstallApp(string appID)
        {
            if (Directory.Exists(AppFolder(appID)))
                Directory.Delete(AppFolder(appID), true);
        }

        public void DeletePackage(string appID)
        {
            File.Delete(PackagePath(appID));
        }

        private static string AppFolder(string appID)
        {
            return Path.Combine(AppManager.Web.RootDirectory, appID.Split('.')[0], appID);
        }

        private static string PackagePath(string appID)
        {
            return Path.Combine(AppManager.Web.RootDirectory, "App", "SetupFiles", appID + ".zip");
        }
    }
}
