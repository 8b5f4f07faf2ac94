using System;
using System.Diagnostics;

namespace Ufida.T.BAP.Setup
{
    public static class IIS7Later_xLogSet
    {
        /// <summary>
        /// Sets httpLogging so that only failed requests are logged, with logging kept on. The
        /// process is awaited, and launch failures are ignored.
        /// </summary>
        public static void LogDetailSet()
        {
            try
            {
                string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                ProcessStartInfo myProcess = new ProcessStartInfo();
                myProcess.FileName = systemFolder + @"\inetsrv\Appcmd.exe";
                myProcess.WindowStyle = ProcessWindowStyle.Hidden;
                myProcess.Arguments = @"set config -section:httpLogging -selectiveLogging:LogError -dontLog:false";
                Process.Start(myProcess).WaitForExit();
            }
            catch
            {

            }
        }
    }
}
