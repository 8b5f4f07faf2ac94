/*
 * Entry point. ServiceBase.Run hands Service1 to the service control manager and blocks until the
 * service stops; Main then returns 0.
 */
using System.Diagnostics;
using System.ServiceProcess;

namespace SimpleHttpServer
{
    public class TestMain
    {

        public static int Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
			{
				new Service1(),
			};

            ServiceBase.Run(ServicesToRun);
            return 0;
        }

        static readonly string processName = "SimpleHttpServer1";
        static Process myProcess = new Process();
    }
}
