// Stand-in for a named event of the platform's application manager (Ufida.T.EAP.AppBase): Invoke runs the handlers added under its name.
using System;

namespace Ufida.T.EAP.AppBase
{
    public class AppEvent
    {
        public event EventHandler<AppEventArgs> Handlers;

        public void Invoke(object sender, AppEventArgs e)
        {
            var handlers = Handlers;
            if (handlers != null)
                handlers(sender, e);
        }
    }
}
