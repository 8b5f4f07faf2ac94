/*
 * Runs the HTTP server as a Windows service. OnStart creates a MyHttpServer on port 5332 and
 * starts its listen loop on a new thread, and OnStop calls stop to end that loop.
 */
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;

namespace SimpleHttpServer
{
    class Service1 : ServiceBase
    {
        private IContainer components = null;
        private HttpServer server;

        public Service1()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            server = new MyHttpServer(5332);
            Thread thread = new Thread(new ThreadStart(server.listen));
            // A background thread does not keep the process alive once the service stops.
            thread.IsBackground = true;
            thread.Start();
        }

        protected override void OnStop()
        {
            server.stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.ServiceName = "MelrilinICserver";
        }
    }
}
