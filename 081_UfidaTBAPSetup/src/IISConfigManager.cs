/*
 * Finds the local IIS version and passes control to the matching setup handler, or, for a
 * "start_iis_role" first argument, to the Windows feature installer. The version is read from the
 * metabase INFO node, with inetinfo.exe's file version as a fallback, and stays 0.0 if both fail.
 * Dispatch compares the "major.minor" text, so only the listed pairs do anything.
 */
using System;
using System.Diagnostics;
using System.DirectoryServices;

namespace Ufida.T.BAP.Setup
{
    /// <summary>
    /// Holds a major and minor number; ToString gives "major.minor", for example 7 and 5 become
    /// "7.5".
    /// </summary>
    public struct IISVersion
    {
        private int majorVersion;
        public int MajorVersion
        {
            get { return majorVersion; }
            set { majorVersion = value; }
        }

        private int minorVersion;
        public int MinorVersion
        {
            get { return minorVersion; }
            set { minorVersion = value; }
        }

        public IISVersion(int major, int minor)
        {
            majorVersion = major;
            minorVersion = minor;
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}", majorVersion, minorVersion);
        }
    }

    public class IISConfigManager
    {
        // Get the IIS Server's Version Informations, PrimarVerion, SecondarVersion //
        public static IISVersion GetIISServerVersion()
        {
            string serverName = "LOCALHOST";
            string serverMetabasePath = "IIS://" + serverName + "/W3SVC/INFO";
            DirectoryEntry entry = new DirectoryEntry(serverMetabasePath);
            IISVersion result = new IISVersion(0,0);
            try
            {
                // The (int) unboxing cast throws when the property value is null, which moves the
                // code to the file-version fallback.
                result.MajorVersion = (int)entry.Properties["MajorIISVersionNumber"].Value;
                result.MinorVersion = (int)entry.Properties["MinorIISVersionNumber"].Value;
            }
            catch (Exception ex)
            {

                try
                {
                    // For example, an inetinfo.exe with file version 7.5.x.x yields major 7 and
                    // minor 5.
                    FileVersionInfo myFileVersion = FileVersionInfo.GetVersionInfo(Environment.SystemDirectory + "\\inetsrv\\inetinfo.exe");
                    if (myFileVersion != null)
                    {
                        result.MajorVersion = myFileVersion.FileMajorPart;
                        result.MinorVersion = myFileVersion.FileMinorPart;
                    }
                }
                catch
                {
 
                }
            }
            return result;
        }

        public static void Handle(IISVersion iisVersion, string[] args)
        {

            if (args.Length == 0)
            {
                // 7.5, 8.0 and 8.5 share one handler, while 0.0 (detection failed) or 10.0 reaches
                // the default message.
                switch (iisVersion.ToString())
                {
                    //iis5.0
                    case "5.0":
                        // IIS 5.0 is recognized but nothing is configured.
                        break;
                    //iis5.1
                    case "5.1":
                        IIS5_1Handler.Hander();
                        break;
                    //iis6.0
                    case "6.0":
                        IIS6_0Handler.Handle();
                        break;
                    //iis7.0
                    case "7.0":
                        IIS7_0Handler.Hander();
                        break;
                    //iis7.5，8.0，8.5
                    case "7.5":
                    case "8.0":
                    case "8.5":
                        {
                            IIS7_5Handler.Hander();
                            break;
                        }
                    default:
                        Console.WriteLine("不支持此IIS版本，请检查是否完全安装IIS组件。");
                        break;
                }
            }
            else
            {
                // Any other first argument does nothing; arguments after the first are ignored.
                if(args[0].ToString().CompareTo("start_iis_role")==0)
                {
                    SystemIISFeature.StartSystemIISFeature();
                }
            }
        }
    }
}
