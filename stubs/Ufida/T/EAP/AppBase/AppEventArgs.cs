// Stand-in for the platform's application-event argument (Ufida.T.EAP.AppBase.AppEventArgs): the data an app event carries.
using System;

namespace Ufida.T.EAP.AppBase
{
    public class AppEventArgs : EventArgs
    {
        public AppEventArgs(object data)
        {
            Data = data;
        }

        public object Data { get; set; }
    }
}
