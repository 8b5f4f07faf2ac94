/*
 * Enables a fixed set of IIS optional features with dism.exe, but only when the reported Windows
 * version is 6.1 or 6.2. The features are handled one at a time, and any that WMI already lists as
 * installed is skipped. dism writes its log to iissetting.log on the system drive. A restart.flag
 * file there is created before any feature is enabled. If the flag exists at the end, the user is
 * asked to reboot. Accepting first enables SeShutdownPrivilege on the process token and then calls
 * ExitWindowsEx.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ManagementPath = System.Management.ManagementPath;
using ManagementObject = System.Management.ManagementObject;
using ManagementObjectSearcher = System.Management.ManagementObjectSearcher;
using ManagementScope = System.Management.ManagementScope;
using SelectQuery = System.Management.SelectQuery;
using System.IO;
using System.DirectoryServices;


namespace Ufida.T.BAP.Setup
{
    /// <summary>
    /// Flag values passed as ExitWindowsEx's uFlags; Reboot | Force combines to 0x06.
    /// </summary>
    [Flags]
    public enum ExitWindows : uint
    {
        LogOff = 0x00,
        ShutDown = 0x01,
        Reboot = 0x02,
        Force = 0x04,
        PowerOff = 0x08,
        ForceIfHung = 0x10,
    }

    /// <summary>
    /// Reason codes combine a major code in the upper bits with a minor code in the low bits by OR;
    /// only MajorOther (0) is passed here.
    /// </summary>
    [Flags]
    public enum ShutdownReason : uint
    {
        MajorApplication = 0x00040000,
        MajorHardware = 0x00010000,
        MajorLegacyApi = 0x00070000,
        MajorOperatingSystem = 0x00020000,
        MajorOther = 0x00000000,
        MajorPower = 0x00060000,
        MajorSoftware = 0x00030000,
        MajorSystem = 0x00050000,

        MinorBlueScreen = 0x0000000F,
        MinorCordUnplugged = 0x0000000b,
        MinorDisk = 0x00000007,
        MinorEnvironment = 0x0000000c,
        MinorHardwareDriver = 0x0000000d,
        MinorHotfix = 0x00000011,
        MinorHung = 0x00000005,
        MinorInstallation = 0x00000002,
        MinorMaintenance = 0x00000001,
        MinorMMC = 0x00000019,
        MinorNetworkConnectivity = 0x00000014,
        MinorNetworkCard = 0x00000009,
        MinorOther = 0x00000000,
        MinorOtherDriver = 0x0000000e,
        MinorPowerSupply = 0x0000000a,
        MinorProcessor = 0x00000008,
        MinorReconfig = 0x00000004,
        MinorSecurity = 0x00000013,
        MinorSecurityFix = 0x00000012,
        MinorSecurityFixUninstall = 0x00000018,
        MinorServicePack = 0x00000010,
        MinorServicePackUninstall = 0x00000016,
        MinorTermSrv = 0x00000020,
        MinorUnstable = 0x00000006,
        MinorUpgrade = 0x00000003,
        MinorWMI = 0x00000015,

        FlagUserDefined = 0x40000000,
        FlagPlanned = 0x80000000
    }

    public class SystemIISFeature
    {
        /// <summary>
        /// These start as root-relative names; StartSystemIISFeature prepends the expanded
        /// %SystemDrive%, so with C: they become C:\iissetting.log and C:\restart.flag.
        /// </summary>
        private static string m_logFile="\\iissetting.log";
        private static string m_restartFile="\\restart.flag";
        [DllImport("user32.dll", EntryPoint = "ExitWindowsEx")]
        static extern bool ExitWindowsEx(ExitWindows uFlags, ShutdownReason dwReason);
        /// <summary>
        /// Mirrors TOKEN_PRIVILEGES with exactly one LUID_AND_ATTRIBUTES entry; Pack = 1 lays it
        /// out as 4 + 8 + 4 = 16 bytes with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, ref IntPtr tokenHandle);
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool LookupPrivilegeValue(string systemName, string name, ref long luid);
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAll, ref TokPriv1Luid newState, int bufferLength, IntPtr previousState, IntPtr returnLength);
        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Enables SeShutdownPrivilege on the current process token and returns false if any step
        /// fails. The last-error check is needed because AdjustTokenPrivileges reports success even
        /// when the privilege is not held by the token and could not be enabled.
        /// </summary>
        private static bool EnableShutdownPrivilege()
        {
            IntPtr hToken = IntPtr.Zero;
            // TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY
            if (!OpenProcessToken(Process.GetCurrentProcess().Handle, 0x28, ref hToken))
                return false;
            // The finally closes the token handle on every path after a successful open, including
            // the early returns.
            try
            {
                TokPriv1Luid tp;
                tp.Count = 1;
                tp.Luid = 0;
                tp.Attr = 2; // SE_PRIVILEGE_ENABLED
                // A null system name looks the privilege up on the local machine and fills tp.Luid
                // in place.
                if (!LookupPrivilegeValue(null, "SeShutdownPrivilege", ref tp.Luid))
                    return false;
                // A zero buffer length with null pointers means the previous privilege state is
                // not returned.
                if (!AdjustTokenPrivileges(hToken, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero))
                    return false;
                return Marshal.GetLastWin32Error() == 0;
            }
            finally
            {
                CloseHandle(hToken);
            }
        }
        public static void StartSystemIISFeature()
        {
            string strSystemPath="%SystemDrive%";
            string strLogFilePath=System.Environment.ExpandEnvironmentVariables(strSystemPath);
            m_logFile=strLogFilePath+m_logFile;
            m_restartFile=strLogFilePath+m_restartFile;

            // On any other reported version nothing runs, including the restart prompt.
            if (IsWin7Later())
            {
                string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                ProcessStartInfo myProcess = new ProcessStartInfo();
                myProcess.FileName = systemFolder + @"\dism.exe";
                // The log from a previous run is removed before any dism call.
                if (System.IO.File.Exists(m_logFile))
                {
                    System.IO.File.Delete(m_logFile);
                }
                // Unlike the hidden Appcmd runs, dism runs in a visible window.
                myProcess.WindowStyle = ProcessWindowStyle.Normal;

                Process myProcessEx;

                // Each block checks WMI, builds the arguments, creates the restart flag and then
                // waits for dism. The flag is created before dism starts, so it exists even if
                // dism fails.
                if (!IsFeatureEnable("IIS-IIS6ManagementCompatibility"))//安装IIS管理控制台
                {
                    Console.Write("开启模块:IIS-IIS6ManagementCompatibility");
                    if (IsWin7())
                    {
                        // On 6.1 the arguments omit /all; on 6.2 /all also enables the parent
                        // features the named feature needs.
                        myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature  /FeatureName:IIS-IIS6ManagementCompatibility";
                    }
                    else
                    {
                        myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature /all /FeatureName:IIS-IIS6ManagementCompatibility";
                    }
                    if (!System.IO.File.Exists(m_restartFile))
                        System.IO.File.Create(m_restartFile).Close();
                    myProcessEx = Process.Start(myProcess);
                    myProcessEx.WaitForExit();
                }

                if (!IsFeatureEnable("IIS-Metabase"))//安装IIS6 元数据库和IIS6 配置兼容性
                {
                    Console.Write("开启模块:IIS-Metabase");
                    if (IsWin7())
                    {
                        myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature  /FeatureName:IIS-Metabase";
                    }
                    else
                    {
                        myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature /all /FeatureName:IIS-Metabase";
                    }
                    if (!System.IO.File.Exists(m_restartFile))
                        System.IO.File.Create(m_restartFile).Close();
                    myProcessEx = Process.Start(myProcess);
                    myProcessEx.WaitForExit();
                }


                if (!IsFeatureEnable("IIS-StaticContent"))//安装静态内容
                {
                    Console.Write("开启模块:IIS-StaticContent");
                    if (IsWin7())
                    {
                        myProcess.Arguments = @"  /Online  /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature  /FeatureName:IIS-StaticContent";
                    }
                    else
                    {
                        myProcess.Arguments = @"  /Online  /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature /all /FeatureName:IIS-StaticContent";
                    }
                    if (!System.IO.File.Exists(m_restartFile))
                        System.IO.File.Create(m_restartFile).Close();
                    myProcessEx = Process.Start(myProcess);
                    myProcessEx.WaitForExit();
                }

                // Version 6.2 uses the 4.5 feature names, always with /all, while 6.1 uses the
                // older names.
                if (IsWin8Later())
                {
                    if (!IsFeatureEnable("IIS-NetFxExtensibility45"))//安装.NET扩展性
                    {
                        Console.Write("开启模块:IIS-NetFxExtensibility45");
                        myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature /all /FeatureName:IIS-NetFxExtensibility45";
                        if (!System.IO.File.Exists(m_restartFile))
                            System.IO.File.Create(m_restartFile).Close();
                        myProcessEx = Process.Start(myProcess);
                        myProcessEx.WaitForExit();
                    }
                }
                else
                {
                    if (!IsFeatureEnable("IIS-NetFxExtensibility"))//安装.NET扩展性
                    {
                        Console.Write("开启模块:IIS-NetFxExtensibility");
                        if (IsWin7())
                        {
                            myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature  /FeatureName:IIS-NetFxExtensibility";
                        }
                        else
                        {
                            myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature /all /FeatureName:IIS-NetFxExtensibility";
                        }
                        if (!System.IO.File.Exists(m_restartFile))
                            System.IO.File.Create(m_restartFile).Close();
                        myProcessEx = Process.Start(myProcess);
                        myProcessEx.WaitForExit();
                    }
                }

                if (!IsFeatureEnable("IIS-ISAPIExtensions"))//安装ISAPI扩充
                {
                    Console.Write("开启模块:IIS-ISAPIExtensions");
                    if (IsWin7())
                    {
                        myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature  /FeatureName:IIS-ISAPIExtensions";
                    }
                    else
                    {
                        myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature /all /FeatureName:IIS-ISAPIExtensions";
                    }
                    if (!System.IO.File.Exists(m_restartFile))
                        System.IO.File.Create(m_restartFile).Close();
                    myProcessEx = Process.Start(myProcess);
                    myProcessEx.WaitForExit();
                }
                if (!IsFeatureEnable("IIS-ISAPIFilter"))//安装ISAPI筛选器
                {
                    Console.Write("开启模块:IIS-ISAPIFilter");
                    if (IsWin7())
                    {
                        myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature  /FeatureName:IIS-ISAPIFilter";
                    }
                    else
                    {
                        myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature /all /FeatureName:IIS-ISAPIFilter";
                    }
                    if (!System.IO.File.Exists(m_restartFile))
                        System.IO.File.Create(m_restartFile).Close();
                    myProcessEx = Process.Start(myProcess);
                    myProcessEx.WaitForExit();
                }

                // As with extensibility above, 6.2 enables IIS-ASPNET45 and 6.1 enables
                // IIS-ASPNET.
                if (IsWin8Later())
                {
                    if (!IsFeatureEnable("IIS-ASPNET45"))//安装ASP.NET
                    {
                        Console.Write("开启模块:IIS-ASPNET45");
                        myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature /all /FeatureName:IIS-ASPNET45" ;
                        if (!System.IO.File.Exists(m_restartFile))
                            System.IO.File.Create(m_restartFile).Close();
                        myProcessEx = Process.Start(myProcess);
                        myProcessEx.WaitForExit();
                    }
                }
                else
                {
                    if (!IsFeatureEnable("IIS-ASPNET"))//安装ASP.NET
                    {
                        Console.Write("开启模块:IIS-ASPNET");
                        if (IsWin7())
                        {
                            myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature  /FeatureName:IIS-ASPNET";
                        }
                        else
                        {
                            myProcess.Arguments = @"  /Online /LogPath:" + m_logFile + @"   /NoRestart /Enable-Feature /all /FeatureName:IIS-ASPNET";
                        }
                        if (!System.IO.File.Exists(m_restartFile))
                            System.IO.File.Create(m_restartFile).Close();
                        myProcessEx = Process.Start(myProcess);
                        myProcessEx.WaitForExit();
                    }
                }


                // The flag can also come from an earlier run. It is deleted only when the user
                // clicks OK and the reboot starts, so Cancel or a failed reboot keeps the prompt for the next run.
                if(System.IO.File.Exists(m_restartFile))
                {
                    //restart os if required
                    if (System.Windows.Forms.MessageBox.Show("Should restart computer", "Confirm Message", System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
                    {
                        // The && short-circuits, so ExitWindowsEx is not called when the privilege
                        // cannot be enabled. A true result from ExitWindowsEx means the reboot has
                        // started, not that it has finished.
                        if (EnableShutdownPrivilege() && SystemIISFeature.ExitWindowsEx(ExitWindows.Reboot | ExitWindows.Force, ShutdownReason.MajorOther))
                        {
                            System.IO.File.Delete(m_restartFile);
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("Restart failed, please restart computer manually", "Confirm Message");
                        }
                    }
                }
            }

        }


        /// <summary>
        /// True only for version 6.1 or 6.2; 6.0, and any version reported as 6.3 or higher, give
        /// false.
        /// </summary>
        private static bool IsWin7Later()
        {
            OperatingSystem osValue = Environment.OSVersion;
            if (osValue.Version.Major == 6 && osValue.Version.Minor == 1)
            {
                return true;
            }
            if (osValue.Version.Major == 6 && osValue.Version.Minor == 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for version 6.1, where dism is called without /all.
        /// </summary>
        private static bool IsWin7()
        {
            OperatingSystem osValue = Environment.OSVersion;
            if (osValue.Version.Major == 6 && osValue.Version.Minor == 1)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// True only for version 6.2, so 6.1 takes the older feature names.
        /// </summary>
        private static bool IsWin8Later()
        {
            OperatingSystem osValue = Environment.OSVersion;
            if (osValue.Version.Major == 6 && osValue.Version.Minor == 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Queries Win32_OptionalFeature in root\CIMV2 for features with InstallState 1 and looks
        /// for an exact, case-sensitive name match. For example, "IIS-ASPNET45" matches only that
        /// name, not "IIS-ASPNET". Each call runs the full query again.
        /// </summary>
        private static bool IsFeatureEnable(string strFeatureName)
        {
            ManagementPath path = new ManagementPath(@"\\.\Root\CIMV2");
            ManagementScope scope = new ManagementScope(path);
            SelectQuery query = new SelectQuery("select * from win32_optionalfeature where installstate= 1");
            ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(query);
            objSearcher.Scope = scope;
            foreach (ManagementObject feature in objSearcher.Get())
            {
                if (feature["Name"].ToString() == strFeatureName)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
