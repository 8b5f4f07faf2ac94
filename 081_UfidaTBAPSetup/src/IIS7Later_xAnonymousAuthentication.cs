using System;
using System.Diagnostics;

namespace Ufida.T.BAP.Setup
{
    public static class IIS7Later_xAnonymousAuthentication
    {
        /// <summary>
        /// Turns on anonymous authentication as IUSR at apphost level. The process is awaited,
        /// and a failure to start it is swallowed.
        /// </summary>
        public static void AnonymousAuthenticationSet()
        {
            try
            {
                string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                ProcessStartInfo myProcess = new ProcessStartInfo();
                myProcess.FileName = systemFolder + @"\inetsrv\Appcmd.exe";
                myProcess.WindowStyle = ProcessWindowStyle.Hidden;
                myProcess.Arguments = @"set config -section:system.webServer/security/authentication/anonymousAuthentication -enabled:True -userName:IUSR -commit:apphost";
                Process.Start(myProcess).WaitForExit();
            }
            catch
            {

            }
        }
    }
}
