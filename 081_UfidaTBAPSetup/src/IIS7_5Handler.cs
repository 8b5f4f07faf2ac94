/*
 * Configures a local IIS 7.5 to 8.5 server. It first writes LSA and lanmanserver registry values
 * and ignores any error there. Inside one ServerManager it then starts cacls grants, edits
 * applicationHost and Melrilin settings, and calls the Appcmd helper classes. Next it walks every
 * virtual directory from IISVirDirInfo and merges ISAPI script maps into each one through the IIS
 * metabase (DirectoryEntry). The ServerManager edits are saved only by the final CommitChanges. An
 * exception before that point is printed, and those edits are lost.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.DirectoryServices;
using Microsoft.Web.Administration;

namespace Ufida.T.BAP.Setup
{
    public static class IIS7_5Handler
    {
        public static void Hander()
        {
            try
            {
                RegistryKey hklm = Registry.LocalMachine;
                // The second argument opens the key writable; a missing key yields null and that
                // write is skipped.
                RegistryKey lsaKey = hklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa", true);
                if (lsaKey != null)
                {
                    // The value is stored as a DWORD 1; AutoShareWks and AutoShareServer below are
                    // stored as DWORD 0.
                    lsaKey.SetValue("restrictanonymous", 1, RegistryValueKind.DWord);
                    lsaKey.Close();
                }

                RegistryKey lanmanServerKey = hklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\lanmanserver\parameters", true);

                if (lanmanServerKey != null)
                {
                    lanmanServerKey.SetValue("AutoShareWks", 0, RegistryValueKind.DWord);
                    lanmanServerKey.SetValue("AutoShareServer", 0, RegistryValueKind.DWord);
                    lanmanServerKey.Close();
                }

                hklm.Close();


            }
            catch
            {
            }

            // The using block disposes the ServerManager whether or not CommitChanges was reached.
            using (ServerManager manager = new ServerManager())
            {
                try
                {
                    string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    ProcessStartInfo myProcess = new ProcessStartInfo();
                    myProcess.FileName = systemFolder + @"\cmd.exe";
                    myProcess.WindowStyle = ProcessWindowStyle.Hidden;
                    // In cacls, /t recurses into subfolders, /e edits the existing ACL instead of
                    // replacing it, and /g grants the named right, here r (read).
                    myProcess.Arguments = "/C cacls %systemroot%/system32/inetsrv/config /t /e /g IIS_IUSRS:r";
                    // This start is not awaited, so cacls runs alongside the configuration edits
                    // that follow; the second cacls call is likewise not awaited.
                    Process.Start(myProcess);

                    ProcessStartInfo myProcess2 = new ProcessStartInfo();
                    myProcess2.FileName = systemFolder + @"\cmd.exe";
                    myProcess2.WindowStyle = ProcessWindowStyle.Hidden;
                    myProcess2.Arguments = "/C cacls %systemroot%/system32/inetsrv/config/applicationHost /t /e /g network service:c";
                    Process.Start(myProcess2);

                    Configuration config = manager.GetApplicationHostConfiguration();

                    if (config != null)
                    {

                        // LogDetailSet runs Appcmd synchronously, so its httpLogging change is
                        // written before the edits below continue.
                        IIS7Later_xLogSet.LogDetailSet();
                        // Upload limits are set only for the Melrilin application under Default Web
                        // Site.
                        Configuration configWWW = manager.GetWebConfiguration("Default Web Site", "Melrilin");
                        if (configWWW != null)
                        {
                            //设置最大请求内容长度
                            ConfigurationSection requestLimitsSection;

                            // This section comes from the Melrilin application's web
                            // configuration, so the limit applies there and not server-wide.
                            requestLimitsSection = configWWW.GetSection("system.webServer/security/requestFiltering");
                            ConfigurationElement requestLimits = requestLimitsSection.GetChildElement("requestLimits");
                            // uint.MaxValue is 4294967295 bytes, the largest value this unsigned
                            // attribute can hold.
                            requestLimits["maxAllowedContentLength"] = uint.MaxValue;
                        }

                        ConfigurationSection httpProtocolSection;
                        // Passing "Default Web Site" as a location path scopes the setting to that
                        // site inside applicationHost.config.
                        httpProtocolSection = config.GetSection("system.webServer/httpProtocol", "Default Web Site");
                        httpProtocolSection["allowKeepAlive"] = true;

                        ConfigurationSection staticContentSection;
                        staticContentSection = config.GetSection("system.webServer/staticContent", "Default Web Site");
                        ConfigurationElement clientCache = staticContentSection.GetChildElement("clientCache");
                        clientCache["cacheControlMode"] = "UseMaxAge";
                        // "365.00:00:00" parses as 365 days, which is a max-age of 365 × 86400 =
                        // 31,536,000 seconds.
                        clientCache["cacheControlMaxAge"] = TimeSpan.Parse("365.00:00:00");



                        IIS7Later_xCompressionSet.CompressionDetailSet();

                        // Runs Appcmd to enable anonymous authentication as IUSR at apphost level,
                        // waiting for it to exit.
                        IIS7Later_xAnonymousAuthentication.AnonymousAuthenticationSet();


                        IIS7Later_xCustomHeaderSet.customHttpHeaders();

                        // Allows both the 64-bit and 32-bit v4.0.30319 aspnet_isapi.dll under
                        // isapiCgiRestriction.
                        IIS7Later_StartIsapiCgiFeature.StartIsapiCgiFeature();



                        // Changes to applicationPoolDefaults apply to every pool that does not set
                        // its own value.
                        ConfigurationSection appPoolsSection = config.GetSection("system.applicationHost/applicationPools");

                        //配置应用程序池的通用设定
                        ConfigurationElement appPoolDefaults = appPoolsSection.GetChildElement("applicationPoolDefaults");
                        ConfigurationElement recycling = appPoolDefaults.GetChildElement("recycling");
                        ConfigurationElement periodicRestart = recycling.GetChildElement("periodicRestart");
                        // A zero interval turns off time-based recycling of worker processes.
                        periodicRestart["time"] = TimeSpan.Parse("00:00:00");



                        ConfigurationElement processModel = appPoolDefaults.GetChildElement("processModel");
                        processModel["pingingEnabled"] = false;

                        appPoolDefaults["managedRuntimeVersion"] = "v4.0";

                        ConfigurationSection defaultDocumentSection = config.GetSection("system.webServer/defaultDocument");
                        defaultDocumentSection["enabled"] = true;
                        ConfigurationElementCollection defaultDocumentCollection = defaultDocumentSection.GetCollection("files");
                        // Clearing first makes login.aspx the only default document at this level.
                        defaultDocumentCollection.Clear();
                        ConfigurationElement add1 = defaultDocumentCollection.CreateElement("add");
                        add1["value"] = "login.aspx";
                        defaultDocumentCollection.AddAt(0, add1);




                        ConfigurationSection cachingSection = config.GetSection("system.webServer/caching");
                        cachingSection["enableKernelCache"] = true;
                        cachingSection["enabled"] = true;
                        appPoolDefaults["autoStart"] = true;

                        ConfigurationSection sitesSection = config.GetSection("system.applicationHost/sites");
                        ConfigurationElement siteDefaults = sitesSection.GetChildElement("siteDefaults");
                        siteDefaults["serverAutoStart"] = true;
                    }


                    //设置虚拟目录对应处理模块
                    System.Collections.Generic.List<IISVirDirStruct> aIISVirDirStruct = IISVirDirInfo.GetIISVirDirInfo();
                    // Covers every virtual directory directly under ROOT of every site, not just
                    // one site.
                    foreach (IISVirDirStruct refStruct in aIISVirDirStruct)
                    {
                        string windowsFolder = Environment.ExpandEnvironmentVariables("%windir%");

                        DirectoryEntry rootDirectory = new DirectoryEntry("IIS://localhost/W3SVC/" + refStruct.IISRootName + "/ROOT");
                        Console.WriteLine(refStruct.IISVirName);
                        // script is true and checkExists is false, so AddScriptMap writes flag 1,
                        // giving
                        // ".do,<windir>\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG".
                        AddScriptMap(refStruct.IISVirName, ".do",
                            windowsFolder + "\\Microsoft.NET\\Framework\\v4.0.30319\\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, rootDirectory);
                        AddScriptMap(refStruct.IISVirName, ".cell",
                            windowsFolder + "\\Microsoft.NET\\Framework\\v4.0.30319\\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, rootDirectory);
                        // "*" keeps no leading dot in AddScriptMap and maps requests for every
                        // extension to the same DLL.
                        AddScriptMap(refStruct.IISVirName, "*",
                            windowsFolder + "\\Microsoft.NET\\Framework\\v4.0.30319\\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, rootDirectory);

                        rootDirectory.CommitChanges();
                        rootDirectory.Close();
                    }

                    // Saves all ServerManager edits made above in one write; nothing from the
                    // manager is saved before this line.
                    manager.CommitChanges();
                }
                catch (Exception ex)
                {
                    // Nothing is rethrown, so the caller cannot tell that setup stopped partway.
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Builds an "ext,app,flags[,verbs]" entry and reads the ScriptMaps list of the virtual
        /// directory named name. Entries that start with the same ext and app are removed, except
        /// the first one that already starts with the full new entry. If no such entry was found,
        /// the new entry is appended and the list is written back through SetProperty. Every
        /// exception is swallowed.
        /// </summary>
        private static void AddScriptMap(string name, string ext, string app, string method, bool script, bool checkExists, DirectoryEntry rootDirectory)
        {
            // method is a list of allowable HTTP methods for the web page. 
            // can contain any combination of HTTP access methods.
            // the valid access methods are “GET”, “HEAD”, “POST”, “DEBUG” and “PUT”

            //Building script map value to insert into IIS:
            //“ext,app,int” where
            /* ext is the file extension to associate. 
             * It is possible to add a wildcard mapping for * to trigger on all requests to the web server. */
            try
            {
                // "do" becomes ".do", while ".cell" and "*" stay as they are; the extension is
                // then lowercased.
                if (!ext.StartsWith(".") && !ext.StartsWith("*"))
                    ext = "." + ext;
                //change to lower case
                ext = ext.ToLower();

                //V = 1 for Script executable, 4 to verify file
                int V = 0;
                // The flags add up: script plus checkExists gives 1 + 4 = 5, script alone gives 1,
                // checkExists alone gives 4, and neither gives 0.
                if (script && checkExists != false)
                    V = 5;
                else if (script)
                    V = 1;
                else if (checkExists)
                    V = 4;

                //binding方式
                string val;
                // A null, empty or whitespace-only method list leaves the verbs field off, giving
                // the three-field form.
                if (method == null || (method.Trim().Length <= 0))
                    val = string.Format("{0},{1},{2}", ext, app, V);
                else //binding方式
                    val = string.Format("{0},{1},{2},{3}", ext, app, V, method);

                string strExScript = val;
                object aScriptMaps = GetProperty(name, "ScriptMaps", rootDirectory);

                // A null value (directory or property not found) or a value read as a single
                // string leaves the directory unchanged.
                if (aScriptMaps == null || aScriptMaps.GetType().Equals(typeof(string)))
                {
                    return;
                }

                // Any other value type makes this cast throw, and the catch below ends the method
                // silently.
                System.Collections.ArrayList oscriptlist = new System.Collections.ArrayList((object[])aScriptMaps);

                //删除有重复扩展名映射关系
                string strkey = ext + "," + app;
                bool bexist = false;
                for (int i = 0; i < oscriptlist.Count; i++)
                {
                    // The comparison ignores case, so an entry in upper-case letters for the same
                    // extension and DLL still counts as the same mapping.
                    if (((string)oscriptlist[i]).ToLower().StartsWith(strkey.ToLower()))
                    {
                        // An existing ".do,app,1,GET,HEAD,POST,DEBUG,PUT" also starts with the new
                        // value, so it is kept as the match. A second matching entry, even an
                        // identical one, is removed.
                        if (((string)oscriptlist[i]).ToLower().StartsWith(strExScript.ToLower()) && (!bexist))
                            bexist = true;
                        else
                        {
                            oscriptlist.RemoveAt(i);
                            // RemoveAt shifts later items down by one, so the index steps back to
                            // recheck the same slot.
                            i--;
                        }
                    }
                }

                if (!bexist)
                {

                    oscriptlist.Add(strExScript);
                    // The list is converted to object[], the same shape in which ScriptMaps was
                    // read.
                    SetProperty(name, "ScriptMaps", oscriptlist.ToArray(typeof(object)), rootDirectory);
                }
            }
            catch (Exception ex)
            {

            }

        }


        /// <summary>
        /// Returns the property value of the named virtual directory, or null when the directory
        /// does not exist or lacks the property.
        /// </summary>
        private static object GetProperty(string name, string property, DirectoryEntry rootDirectory)
        {
            DirectoryEntry entry = GetProperties(name, rootDirectory);
            if (entry != null && entry.Properties != null && entry.Properties.Contains(property))
            {
                if (entry != null)
                {
                    return entry.Properties[property].Value;
                }
                else return null;
            }
            else return null;
        }

        /// <summary>
        /// Writes one property on the named IIsWebVirtualDir child and commits it. It then commits
        /// and closes rootDirectory too; if the child does not exist, nothing happens.
        /// </summary>
        private static void SetProperty(string name, string property, object value, DirectoryEntry rootDirectory)
        {
            if (Exists(name, rootDirectory))
            {
                DirectoryEntry entry = rootDirectory.Children.Find(name, "IIsWebVirtualDir");
                entry.Properties[property].Value = value;
                entry.CommitChanges();
                entry.Close();

                rootDirectory.CommitChanges();
                rootDirectory.Close();
            }
        }

        private static bool Exists(string name, System.DirectoryServices.DirectoryEntry rootDirectory)
        {
            bool found = false;
            DirectoryEntries children = rootDirectory.Children;
            foreach (DirectoryEntry child in children)
            {
                // The == comparison is ordinal and case-sensitive, and the loop keeps scanning
                // after a match.
                if (child.Name == name)
                    found = true;
            }

            return found;
        }

        /// <summary>
        /// Returns the IIsWebVirtualDir child with this name, or null when Exists finds no child
        /// named so.
        /// </summary>
        private static DirectoryEntry GetProperties(string name, System.DirectoryServices.DirectoryEntry rootDirectory)
        {
            if (Exists(name, rootDirectory))
                return rootDirectory.Children.Find(name, "IIsWebVirtualDir");
            else return null;
        }
    }
}
