// Stand-in for the app store's start-up (Ufida.T.EAP.AppStore.LANVAVIA.InitWebAppManager): no store apps are installed here; the
// site's own apps (App/<maker>/<app>/<app>.app.xml) are read, and each handler they list (<handler event="..." type="..."/>) is added
// to the application manager's event of that name.
using System;
using System.IO;
using System.Xml;
using Ufida.T.EAP.AppBase;

namespace Ufida.T.EAP.AppStore.LANVAVIA
{
    public static class InitWebAppManager
    {
        public static bool Initialized { get; private set; }

        public static void Initialize()
        {
            string folder = AppManager.Web.RootDirectory == null ? null : Path.Combine(AppManager.Web.RootDirectory, "App");
            if (!Initialized && folder != null && Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.app.xml", SearchOption.AllDirectories))
                {
                    var manifest = new XmlDocument();
                    manifest.Load(file);
                    foreach (XmlElement handler in manifest.GetElementsByTagName("handler"))
                    {
                        var plugIn = (IAppHandler)Activator.CreateInstance(Type.GetType(handler.GetAttribute("type"), true));
                        AppManager.Web[handler.GetAttribute("event")].Handlers += plugIn.AppEventHandler;
                    }
                }
            }
            Initialized = true;
        }
    }
}
