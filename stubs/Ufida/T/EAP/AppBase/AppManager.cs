// Stand-in for the platform's application manager (Ufida.T.EAP.AppBase.AppManager): the web application's named events. An event
// named for one thing ("Event/solution") also runs the handlers of the event it is named after ("Event").
using System.Collections.Generic;
using System.Web;

namespace Ufida.T.EAP.AppBase
{
    public class AppManager
    {
        private static readonly AppManager web = new AppManager();
        private readonly Dictionary<string, AppEvent> events = new Dictionary<string, AppEvent>();

        public static AppManager Web { get { return web; } }

        public string RootDirectory { get { return HttpRuntime.AppDomainAppPath; } }

        public AppEvent this[string name]
        {
            get
            {
                lock (events)
                {
                    AppEvent e;
                    if (!events.TryGetValue(name, out e))
                    {
                        events[name] = e = new AppEvent();
                        if (name.Contains("/"))
                            e.Parent = this[name.Substring(0, name.IndexOf('/'))];
                    }
                    return e;
                }
            }
        }
    }
}
