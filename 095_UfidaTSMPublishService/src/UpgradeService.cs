/*
 * Windows service that opens a ServiceServer on a configured port when it starts, initialises the
 * cache service and then starts the network helpers in AfterStarted. The port is read from
 * ServerConstants once and adjusted in the constructor. OnStart copies it into the shared ports
 * table. OnStop shuts the server down on a separate thread and stops the helpers, and Dispose then
 * ends the whole process.
 */
using System;
using System.Threading;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Net.Sockets;
using System.Security.Principal;
using Ufida.T.EAP.Aop.Handler;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Cache.Service;
namespace Ufida.T.SM.PublishService
{
    public class UpgradeService : ServiceBase
    {
        static ILog log = LogManager.GetLogger("PublishService.UpgradeService");
        private ServiceServer server;

        static int port = ServerConstants.UpgradePort;

        private int monitorprocessid = -1;

        ServerConstants Srvconst = new ServerConstants(port);

        public UpgradeService()
        {
            
            try
            {
                //一定要早点
                Srvconst.Init();

                log.Warn("MelriLinUpgradeService1160.构建器开始");
                // Ports of 86 or below become 20600. Because port is static, the new value also
                // holds for later instances and is the one OnStart writes into ports[0] and
                // InitService passes to initStart.
                if (port <= 86)
                {
                    port = 20600;
                }              
         
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        protected override void OnStart(string[] args)
        {
            
            log.Warn("开始启动TPlusUpgradeService1160....");
            Constants.ServiceConfigFile = "/config/services_UpdateSingleProcess.xml";
            Ufida.T.EAP.Aop.Server.ServerConstants.ports[0] = port;
            log.Warn("开启的端口为,UpgradePort:" + Ufida.T.EAP.Aop.Server.ServerConstants.ports[0]);
            //初始化服务连接池
            InitService();
            log.Warn("MelriLinUpgradeService1160 启动成功");
            
            // InitService is outside this try, so if it throws, OnStart ends before the helpers
            // start; failures inside this block are only logged.
            try
            {
                new AfterStarted().Start();
            }
            catch (Exception err)
            {
                log.Error("MelriLinUpgradeService1160.OnStart:" + err.Message);
            }
            
        }

        private void InitService()
        {
            server = new ServiceServer(true,false);
            server.initStart(port);

            CacheServiceFactory.InitService();
        }


        protected override void OnStop()
        {
            log.Warn("MelriLinUpgradeService1170.OnStop");

            try
            {
                // The delegate keeps its own reference to the server, so clearing the field right
                // after does not cancel the shutdown, and OnStop returns without waiting for it to
                // finish.
                Thread shutdownThread = new Thread(new ThreadStart(server.shutdown));
                shutdownThread.Start();
                server = null;

            }
            catch (Exception err)
            {
                log.Error("MelriLinUpgradeService.OnStop.error:" + err.Message);
            }           
            

            try
            {
                new AfterStarted().Stop();
            }
            catch (Exception ex)
            {
                log.Error("MelriLinUpgradeService.OnStop.error:" + ex.Message);
            }
          
        }

        private void InitializeComponent()
        {
            this.ServiceName = "MelriLinUpgradeService1160";
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Waits two seconds, then Environment.Exit ends the process with code 0, together with
            // any threads still running.
            Thread.Sleep(2000);
            //强制退出进程
            System.Environment.Exit(0);
        }

    }
}
