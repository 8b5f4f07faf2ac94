/*
 * Runs Appcmd.exe twice, with a hidden window, to set allowed to True in the isapiCgiRestriction
 * section for the .NET v4.0.30319 aspnet_isapi.dll. The first run handles the Framework64 copy and
 * the second the 32-bit Framework copy, and each run is awaited before the next. The Windows
 * folder comes from %windir%, and Appcmd is taken from inetsrv under the system folder. Any
 * exception ends the method quietly, so if the first start fails, the 32-bit entry is never
 * attempted.
 */
using System;
using System.Diagnostics;

namespace Ufida.T.BAP.Setup
{
    public static class IIS7Later_StartIsapiCgiFeature
    {
        public static void StartIsapiCgiFeature()
        {
            try
            {
                string systemFolder;
                string strWindowsFolder = Environment.ExpandEnvironmentVariables("%windir%");
                systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                ProcessStartInfo myProcessx86 = new ProcessStartInfo();
                ProcessStartInfo myProcessx64 = new ProcessStartInfo();
                myProcessx64.FileName = systemFolder + @"\inetsrv\Appcmd.exe";
                myProcessx64.WindowStyle = ProcessWindowStyle.Hidden;
                myProcessx64.Arguments = @"set config /section:isapiCgiRestriction ";
                myProcessx64.Arguments += "/[path='" + strWindowsFolder + "\\Microsoft.NET\\Framework64\\v4.0.30319\\aspnet_isapi.dll']";
                myProcessx64.Arguments += ".allowed:\"True\"";
                // Waiting for this run to exit keeps the two Appcmd writes to the same section
                // from overlapping.
                Process myProcess = Process.Start(myProcessx64);
                myProcess.WaitForExit();

                myProcessx86.FileName = systemFolder + @"\inetsrv\Appcmd.exe";
                myProcessx86.WindowStyle = ProcessWindowStyle.Hidden;
                myProcessx86.Arguments = @"set config /section:isapiCgiRestriction ";
                myProcessx86.Arguments += "/[path='" + strWindowsFolder + "\\Microsoft.NET\\Framework\\v4.0.30319\\aspnet_isapi.dll']";
                myProcessx86.Arguments += ".allowed:\"True\"";
                // The same Process variable is reused, so only the handle of the second run is
                // kept.
                myProcess = Process.Start(myProcessx86);
                myProcess.WaitForExit();

            }
            catch
            {

            }
        }
    }
}
