// Stand-in for a named event of the platform's application manager (Ufida.T.EAP.AppBase): Invoke runs the handlers added under its name,
// then those of the event it is named after (Parent).
using System;

namespace Ufida.T.EAP.AppBase
{
    public class AppEvent
    {
        public event EventHandler<AppEventArgs> Handlers;

        public AppEvent Parent { get; set; }

        public void Invoke(object sender, AppEventArgs e)
        {
            var handlers = Handlers;
            if (handlers != null)
                handlers(sender, e);
            if (Parent != null)
                Parent.Invoke(sender, e);
        }
    }
}
