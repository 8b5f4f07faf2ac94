/*
 * Entry point that either runs the process as a Windows service or installs or uninstalls it. It
 * first moves the working directory to the executable's folder. It then picks the mode from the
 * first argument, case-insensitively: no argument runs UpgradeService, /i or -i installs, /u or -u
 * uninstalls, and any other argument does nothing. Install and uninstall errors are printed to the
 * console.
 */
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Collections;
using System.Reflection;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Aop.Server;
using System.IO;

using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;

namespace Ufida.T.SM.PublishService
{
    static class Program
    {
        static ILog log;

        static string dir = null;
      

        /// <summary>
        /// 应用程序的主入口点。
        /// 当输入参数为/i时，安装服务；
        /// 当输入参数为/u时，卸载服务；
        /// 当没输入参数时，作为服务运行
        /// 
        /// 例如：
        /// ufidaPMIPPPServer.exe /i 安装服务
        /// ufidaPMIPPPServer.exe /u 卸载服务
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            
            try
            {
             
                // Strips the file name, so C:\svc\app.exe becomes C:\svc at the last backslash.
                // With no backslash the index is -1, Substring throws, the catch ignores it and
                // the working directory stays as it was.
                string baseDir=typeof(UpgradeService).Assembly.Location;
                int index = baseDir.LastIndexOf("\\");
                baseDir = baseDir.Substring(0, index);
                dir = baseDir;
           
                // Relative paths used later then resolve against the executable's folder rather
                // than the directory the process was launched from.
                System.IO.Directory.SetCurrentDirectory(dir);
            }
            catch (Exception err)
            {
                
            }
            ServiceBase[] ServicesToRun;
            if (args.Length == 0)
            {
                ServicesToRun = new ServiceBase[] { new UpgradeService() };

                ServiceBase.Run(ServicesToRun);               
               
            }
            else if (args[0].ToLower() == "/i" || args[0].ToLower() == "-i")
            {
                try
                {
                    string[] cmdline = { };
                    //获取服务注册文件路径
                    string path = Assembly.GetExecutingAssembly().Location;
                    // The assembly installer runs this executable's installers marked with
                    // RunInstaller, such as ProjectInstaller, and the transacted wrapper rolls
                    // them back if a step fails. The empty array passes no options.
                    TransactedInstaller installer = new TransactedInstaller();
                    AssemblyInstaller assmIt = new AssemblyInstaller(path, cmdline);
                    installer.Installers.Add(assmIt);
                    installer.Install(new Hashtable());
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                }
            }
            else if (args[0].ToLower() == "/u" || args[0].ToLower() == "-u")
            {
                try
                {
                    string[] cmdline = { };
                    //获取服务注册文件路
                    string path = Assembly.GetExecutingAssembly().Location;
                    TransactedInstaller installer = new TransactedInstaller();
                    AssemblyInstaller assmIt = new AssemblyInstaller(path, cmdline);
                    installer.Installers.Add(assmIt);
                    installer.Uninstall(null);
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                }
            }
            
        }

    }
}
