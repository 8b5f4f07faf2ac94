using System;
using System.Diagnostics;
using System.DirectoryServices;
using Microsoft.Win32;
using System.Collections.Generic;
using Microsoft.Web.Administration;
using System.Windows.Forms;

namespace Ufida.T.BAP.Setup
{
    /// <summary>
    /// IIS 6.0 
    /// </summary>
    public static class IIS6_0Handler
    {
        /// <summary>
        /// Applies the IIS 6 setup: registry hardening, the virtual directory holding Melrilin, script
        /// maps, extension restrictions and compression. Any exception stops the remaining steps
        /// and is shown in a message box, so steps already committed stay applied.
        /// </summary>
        public static void Handle()
        {
            try
            {
                RegistryKey tempRegKey;

                RegistryKey regKeyLocalMachine = Registry.LocalMachine;

                // Setting restrictanonymous to 1 stops anonymous users from listing the machine's
                // accounts and shares.
                tempRegKey = regKeyLocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa", true);
                tempRegKey.SetValue("restrictanonymous", 1, RegistryValueKind.DWord);
                tempRegKey.Close();

                // AutoShareWks and AutoShareServer at 0 stop Windows from creating the
                // administrative shares automatically; the first covers workstation editions, the
                // second server editions.
                tempRegKey = regKeyLocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\lanmanserver\parameters", true);
                tempRegKey.SetValue("AutoShareWks", 0, RegistryValueKind.DWord); //dword; 0x0   
                tempRegKey.SetValue("AutoShareServer", 0, RegistryValueKind.DWord); //dword; 0x0 
                tempRegKey.Close();

                regKeyLocalMachine.Close();

                //HTTP 1.1 的 Keep-Alive 
                DirectoryEntry rootDirectory = new DirectoryEntry("IIS://localhost/W3SVC/1");
                if (rootDirectory != null)
                {
                    // Only the metabase node W3SVC/1 gets keep-alive here; other sites keep their
                    // own value.
                    rootDirectory.Properties["AllowKeepAlive"][0] = true;
                    rootDirectory.CommitChanges();
                    rootDirectory.Close();
                }

                // Reset to null because the search below uses a non-null rootDirectory as its
                // found flag, and the keep-alive entry above would otherwise count as a match.
                rootDirectory = null;
                DirectoryEntry parentDirectory = new DirectoryEntry("IIS://localhost/W3SVC");
                // AppPools stays open until the end of the Melrilin block; Existapppool finds each
                // pool under it, and it gets a final commit there.
                DirectoryEntry AppPools = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                // W3SVC's children are every node under it, such as AppPools and Filters as well
                // as sites, so each one is opened and scanned for a ROOT child.
                DirectoryEntries childrenEntries = parentDirectory.Children;
                DirectoryEntries children = null;
                DirectoryEntry entry = null;
                DirectoryEntries subdirs = null;
                string subAppName = "";
                string fullname;
                DirectoryEntry subDirectory;
                // Searches every site for a ROOT child named "melrilin" (compared
                // case-insensitively). The first match wins, and the two breaks below stop both
                // outer loops once rootDirectory is set.
                foreach (DirectoryEntry childEntry in childrenEntries)
                {
                    fullname = "IIS://localhost/W3SVC/" + childEntry.Name;
                    entry = new DirectoryEntry(fullname);
                    subdirs = entry.Children;
                    foreach (DirectoryEntry subEntry in subdirs)
                    {
                        if (subEntry.Name == "ROOT")
                        {
                            children = subEntry.Children;
                            foreach (DirectoryEntry tempEntry in children)
                            {
                                if (tempEntry.Name.ToLower().CompareTo("melrilin") == 0)
                                {
                                    // fullname now names the site's ROOT, not the melrilin child,
                                    // so every later lookup of YWTPRO, Melrilin and the rest runs
                                    // against that ROOT.
                                    fullname = "IIS://localhost/W3SVC/" + childEntry.Name + "/ROOT";
                                    subAppName = "W3SVC/" + childEntry.Name + "/ROOT";
                                    rootDirectory = new DirectoryEntry(fullname);
                                    break;
                                }
                            }
                            if (rootDirectory != null)
                                break;
                        }
                    }

                    if (rootDirectory != null)
                        break;
                }
                parentDirectory.Close();
                // entry is only the last site opened by the search, which is the matching one when
                // a match was found.
                entry.Close();
                // With no melrilin directory anywhere, all per-directory settings and pool tuning
                // are skipped, but script maps, extensions and compression below still run.
                if (rootDirectory != null)
                {
                    string windir = Environment.ExpandEnvironmentVariables("%windir%");
                    // These two ROOT values are written to the metabase only by the commit at the
                    // end of this block, after all child directories.
                    rootDirectory.Properties["DontLog"][0] = true;
                    rootDirectory.Properties["HttpExpires"][0] = "D,0x1E13380";

                    //设置虚拟目录
                    bool isExist = Exist("YWTPRO", rootDirectory);
                    if (isExist)
                    {

                        subDirectory = rootDirectory.Children.Find("YWTPRO", "IIsWebVirtualDir");
                        subDirectory.Properties["DefaultDoc"][0] = "login.aspx";
                        subDirectory.Properties["EnableDefaultDoc"][0] = true;
                        subDirectory.Properties["DontLog"][0] = true;
                        subDirectory.Properties["HttpExpires"][0] = "D,0x1E13380";
                        subDirectory.Properties["AuthAnonymous"][0] = true;
                        subDirectory.Properties["HttpCustomHeaders"][0] = "X-Powered-By: ASP.NET";
                        subDirectory.CommitChanges();
                        subDirectory.Close();
                        // Routes .cell and .do through the 32-bit .NET 4.0 ISAPI DLL; AddScriptMap
                        // leaves an identical existing entry alone, so running this again adds no
                        // duplicate.
                        AddScriptMap("YWTPRO", ".cell", windir + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, rootDirectory);
                        AddScriptMap("YWTPRO", ".do", windir + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, rootDirectory);
                        // Existapppool looks in AppPools, not in rootDirectory, and its result is
                        // ignored, so a missing pool is skipped without notice.
                        Existapppool("ywtpro", AppPools);
                    }

                    isExist = Exist("Melrilin", rootDirectory);
                    if (isExist)
                    {
                        subDirectory = rootDirectory.Children.Find("Melrilin", "IIsWebVirtualDir");
                        subDirectory.Properties["DefaultDoc"][0] = "login.aspx";
                        subDirectory.Properties["EnableDefaultDoc"][0] = true;
                        subDirectory.Properties["DontLog"][0] = true;
                        subDirectory.Properties["HttpExpires"][0] = "D,0x1E13380";
                        subDirectory.Properties["AuthAnonymous"][0] = true;
                        subDirectory.Properties["HttpCustomHeaders"][0] = "X-Powered-By: ASP.NET";
                        if (!subDirectory.Properties["HttpCustomHeaders"].Contains("X-Powered-By: ASP.NET"))
                        {
                            subDirectory.Properties["HttpCustomHeaders"].Add("X-Powered-By: ASP.NET");
                        }
                        subDirectory.CommitChanges();
                        subDirectory.Close();
                        // subAppName becomes, for example, "W3SVC/1/ROOT/Melrilin", the metabase path
                        // passed to aspnet_regiis -s.
                        subAppName += @"/Melrilin";

                        string systemDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
                        ProcessStartInfo psi = new ProcessStartInfo();
                        psi.FileName = systemDir + "\\cmd.exe";
                        psi.WindowStyle = ProcessWindowStyle.Hidden;
                        // cmd /C runs the tool and exits; aspnet_regiis -s installs the ASP.NET
                        // 4.0 script maps at this metabase path and below it, leaving other sites
                        // alone.
                        psi.Arguments = "/C " + windir + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_regiis.exe -s " + subAppName;
                        Process proc = Process.Start(psi);
                        // Waits at most two seconds; setup then continues whether or not the tool
                        // has finished, and its exit code is never read.
                        proc.WaitForExit(2000);

                        ProcessStartInfo psiEn = new ProcessStartInfo();
                        psiEn.FileName = systemDir + "\\cmd.exe";
                        psiEn.WindowStyle = ProcessWindowStyle.Hidden;
                        // iisext.vbs /EnExt enables the web service extension with this exact
                        // description; the quotes are needed because the name holds spaces.
                        psiEn.Arguments = "/C cscript " + windir + "\\system32\\iisext.vbs /EnExt \"ASP.NET v4.0.30319 (32-bit)\"";
                        Process proc2 = Process.Start(psiEn);
                        proc2.WaitForExit(2000);

                        Existapppool("MelriLin", AppPools);
                    }

                    isExist = Exist("CGTSTD", rootDirectory);
                    if (isExist)
                    {
                        subDirectory = rootDirectory.Children.Find("CGTSTD", "IIsWebVirtualDir");
                        subDirectory.Properties["DefaultDoc"][0] = "login.aspx";
                        subDirectory.Properties["EnableDefaultDoc"][0] = true;
                        subDirectory.Properties["DontLog"][0] = true;
                        subDirectory.Properties["HttpExpires"][0] = "D,0x1E13380";
                        subDirectory.Properties["AuthAnonymous"][0] = true;
                        subDirectory.Properties["HttpCustomHeaders"][0] = "X-Powered-By: ASP.NET";
                        subDirectory.CommitChanges();
                        subDirectory.Close();
                        Existapppool("cgtstd", AppPools);
                    }

                    isExist = Exist("CWTPRO", rootDirectory);
                    if (isExist)
                    {
                        subDirectory = rootDirectory.Children.Find("CWTPRO", "IIsWebVirtualDir");
                        subDirectory.Properties["DefaultDoc"][0] = "login.aspx";
                        subDirectory.Properties["EnableDefaultDoc"][0] = true;
                        subDirectory.Properties["DontLog"][0] = true;
                        subDirectory.Properties["HttpExpires"][0] = "D,0x1E13380";
                        subDirectory.Properties["AuthAnonymous"][0] = true;
                        subDirectory.Properties["HttpCustomHeaders"][0] = "X-Powered-By: ASP.NET";
                        subDirectory.CommitChanges();
                        subDirectory.Close();
                        Existapppool("cwtpro", AppPools);
                    }
                    isExist = Exist("CWTPOP", rootDirectory);
                    if (isExist)
                    {
                        subDirectory = rootDirectory.Children.Find("CWTPOP", "IIsWebVirtualDir");
                        subDirectory.Properties["DefaultDoc"][0] = "login.aspx";
                        subDirectory.Properties["EnableDefaultDoc"][0] = true;
                        subDirectory.Properties["DontLog"][0] = true;
                        subDirectory.Properties["HttpExpires"][0] = "D,0x1E13380";
                        subDirectory.Properties["AuthAnonymous"][0] = true;
                        subDirectory.Properties["HttpCustomHeaders"][0] = "X-Powered-By: ASP.NET";
                        subDirectory.CommitChanges();
                        subDirectory.Close();
                        Existapppool("cwtpop", AppPools);
                    }
                    // Commits the ROOT's DontLog and HttpExpires set above; each child directory
                    // was already committed on its own.
                    rootDirectory.CommitChanges();
                    rootDirectory.Close();
                    // Pool changes were committed inside each Existapppool call; this commit
                    // covers the AppPools node itself.
                    AppPools.CommitChanges();
                    AppPools.Close();
                }

                //设置HttpCompress 压缩
                {
                    //配置虚拟目录
                    List<IISVirDirStruct> iis = IISVirDirInfo.GetIISVirDirInfo();
                    // Runs for every entry from IISVirDirInfo, independent of the Melrilin search
                    // above, so the script maps are added even when no melrilin directory was found.
                    foreach (IISVirDirStruct item in iis)
                    {
                        string windir = Environment.ExpandEnvironmentVariables("%windir%");
                        // IISRootName names the site node under W3SVC; a new entry is built per
                        // item since SetProperty closes the root it is given after each write.
                        rootDirectory = new DirectoryEntry(@"IIS://localhost/W3SVC/" + item.IISRootName + @"/ROOT");
                        Console.WriteLine(item.IISVirName);
                        AddScriptMap(item.IISVirName, ".do", windir + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, rootDirectory);
                        AddScriptMap(item.IISVirName, ".cell", windir + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, rootDirectory);
                        // AddScriptMap keeps "*" without adding a dot, so this entry is a wildcard
                        // map that matches every extension.
                        AddScriptMap(item.IISVirName, "*", windir + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, rootDirectory);
                        rootDirectory.CommitChanges();
                        rootDirectory.Close();
                    }

                    {
                        // Web service extensions are server-wide, so they sit on the W3SVC node
                        // rather than on a site.
                        rootDirectory = new DirectoryEntry("IIS://localhost/W3SVC");
                        //设置ISAPI和CGI限制
                        if (rootDirectory != null)
                        {
                            // Each flag records whether its extension was already listed, so only
                            // missing ones get appended after the loop.
                            bool isGzipExist = false, isAspExist = false, isAspnetExist = false, isWebDavExist = false;
                            string systemDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
                            string windir = Environment.ExpandEnvironmentVariables("%windir%");
                            //替换原来的配置
                            for (int i = 0; i < rootDirectory.Properties["WebSvcExtRestrictionList"].Count; i++)
                            {
                                // Each entry is a comma-separated string whose first field 1
                                // allows the extension and whose last field is its description;
                                // matching that text rewrites the entry in place, e.g. a denied
                                // 0,...\gzip.dll,1,,HttpCompression becomes the allowed 1,...
                                // form.
                                if (rootDirectory.Properties["WebSvcExtRestrictionList"][i].ToString().Contains("HttpCompression"))
                                {
                                    rootDirectory.Properties["WebSvcExtRestrictionList"][i] = "1," + systemDir + @"\inetsrv\gzip.dll,1,,HttpCompression";
                                    isGzipExist = true;
                                }
                                if (rootDirectory.Properties["WebSvcExtRestrictionList"][i].ToString().Contains("ASP.NET v4.0.30319"))
                                {
                                    rootDirectory.Properties["WebSvcExtRestrictionList"][i] = "1," + windir + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll,0,ASP.NET v4.0.30319,ASP.NET v4.0.30319";
                                    isAspnetExist = true;
                                }
                                if (rootDirectory.Properties["WebSvcExtRestrictionList"][i].ToString().Contains("WebDAV"))
                                {
                                    rootDirectory.Properties["WebSvcExtRestrictionList"][i] = "1," + systemDir + @"\inetsrv\httpext.dll,0,WEBDAV,WebDAV";
                                    isWebDavExist = true;
                                }
                                if (rootDirectory.Properties["WebSvcExtRestrictionList"][i].ToString().Contains("Active Server Pages"))
                                {
                                    rootDirectory.Properties["WebSvcExtRestrictionList"][i] = "1," + systemDir + @"\inetsrv\asp.dll,0,ASP,Active Server Pages";
                                    isAspExist = true;
                                }
                            }
                            //添加原来不存在的配置
                            if (!isGzipExist)
                            {
                                // Appending only what the loop didn't find keeps a rerun from
                                // duplicating entries.
                                rootDirectory.Properties["WebSvcExtRestrictionList"].Add("1," + systemDir + @"\inetsrv\gzip.dll,1,,HttpCompression");
                            }
                            if (!isAspExist)
                            {
                                rootDirectory.Properties["WebSvcExtRestrictionList"].Add("1," + systemDir + @"\inetsrv\asp.dll,0,ASP,Active Server Pages");
                            }
                            if (!isAspnetExist)
                            {
                                rootDirectory.Properties["WebSvcExtRestrictionList"].Add("1," + windir + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll,0,ASP.NET v4.0.30319,ASP.NET v4.0.30319");
                            }
                            if (!isWebDavExist)
                            {
                                rootDirectory.Properties["WebSvcExtRestrictionList"].Add("1," + systemDir + @"\inetsrv\httpext.dll,0,WEBDAV,WebDAV");
                            }
                            rootDirectory.CommitChanges();
                            rootDirectory.Close();
                        }

                        //设置 使用 HTTP 压缩传输静态内容
                        rootDirectory = new DirectoryEntry("IIS://localhost/W3SVC/Filters/Compression/Parameters");
                        if (rootDirectory != null)
                        {
                            // These two flags under Filters/Compression/Parameters switch static
                            // and dynamic compression on for the whole server.
                            rootDirectory.Properties["HcDoStaticCompression"][0] = true;
                            rootDirectory.Properties["HcDoDynamicCompression"][0] = true;
                            rootDirectory.CommitChanges();
                            rootDirectory.Close();
                        }
                        //修改HTTP 压缩脚本文件
                        rootDirectory = new DirectoryEntry("IIS://localhost/W3SVC/Filters/Compression/gzip");
                        if (rootDirectory != null)
                        {

                            // Clearing first makes the gzip static list exactly these six
                            // extensions, dropping any that were configured before.
                            rootDirectory.Properties["HcFileExtensions"].Clear();
                            rootDirectory.Properties["HcFileExtensions"].Add("htm");
                            rootDirectory.Properties["HcFileExtensions"].Add("html");
                            rootDirectory.Properties["HcFileExtensions"].Add("txt");
                            rootDirectory.Properties["HcFileExtensions"].Add("js");
                            rootDirectory.Properties["HcFileExtensions"].Add("css");
                            rootDirectory.Properties["HcFileExtensions"].Add("htc");

                            // The dynamic list gzip compresses is likewise replaced, not merged,
                            // with these seven extensions.
                            rootDirectory.Properties["HcScriptFileExtensions"].Clear();
                            rootDirectory.Properties["HcScriptFileExtensions"].Add("asp");
                            rootDirectory.Properties["HcScriptFileExtensions"].Add("ashx");
                            rootDirectory.Properties["HcScriptFileExtensions"].Add("aspx");
                            rootDirectory.Properties["HcScriptFileExtensions"].Add("dll");
                            rootDirectory.Properties["HcScriptFileExtensions"].Add("exe");
                            rootDirectory.Properties["HcScriptFileExtensions"].Add("axd");
                            rootDirectory.Properties["HcScriptFileExtensions"].Add("htc");

                            rootDirectory.CommitChanges();
                            rootDirectory.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Tunes an existing application pool found by name under the given AppPools node and
        /// returns true once the changes are committed; an error in the lookup or commit is caught
        /// and gives false.
        /// </summary>
        public static bool Existapppool(string dirname, DirectoryEntry rootDirectory)
        {
            bool returnvalue = false;
            try
            {
                DirectoryEntry directory = rootDirectory.Children.Find(dirname, "IIsApplicationPool");
                if (directory != null)
                {
                    // Clear then Add leaves exactly one restart time, 02:00, instead of adding it
                    // beside earlier ones; pinging and rapid-fail protection are then switched
                    // off.
                    directory.Properties["PeriodicRestartSchedule"].Clear();
                    directory.Properties["PeriodicRestartSchedule"].Add("02:00");
                    directory.Properties["PingingEnabled"][0] = false;
                    directory.Properties["RapidFailProtection"][0] = false;
                    directory.CommitChanges();
                    directory.Close();
                    returnvalue = true;
                }
            }
            catch
            {
                returnvalue = false;
            }
            return returnvalue;
        }

        /// <summary>
        /// Reports whether rootDirectory has a child of class IIsWebVirtualDir with this name; a
        /// null root gives false, and any exception from the lookup is swallowed and also gives
        /// false.
        /// </summary>
        public static bool Exist(string dirname, DirectoryEntry rootDirectory)
        {
            bool returnvalue = false;
            try
            {
                if (rootDirectory != null)
                {
                    DirectoryEntry directory = rootDirectory.Children.Find(dirname, "IIsWebVirtualDir");
                    returnvalue = !(directory == null);
                }
            }
            catch
            {
            }

            return returnvalue;
        }

        /// <summary>
        /// Compares names with exact, case-sensitive equality, unlike the case-insensitive melrilin
        /// search in Handle.
        /// </summary>
        private static bool Exists(string name, DirectoryEntry rootDirectory)
        {
            bool returnvalue = false;
            DirectoryEntries entries = rootDirectory.Children;
            // Scans every child without stopping at the first hit, and a child of any class
            // counts, unlike Exist, which asks for IIsWebVirtualDir.
            foreach (DirectoryEntry entry in entries)
            {
                if (entry.Name == name)
                {
                    returnvalue = true;
                }
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns null when no child has that exact name; otherwise the virtual directory entry
        /// found by Find.
        /// </summary>
        private static DirectoryEntry GetProperties(string name, DirectoryEntry rootDirectory)
        {
            if (Exists(name, rootDirectory))
            {
                return rootDirectory.Children.Find(name, "IIsWebVirtualDir");
            }
            return null;
        }

        /// <summary>
        /// Returns null for a missing directory or a property it doesn't hold; otherwise
        /// PropertyValueCollection.Value, which is a single object for one value and an object
        /// array for several.
        /// </summary>
        private static object GetProperty(string name, string property, DirectoryEntry rootDirectory)
        {
            DirectoryEntry de = GetProperties(name, rootDirectory);
            if (de == null)
            {
                return null;
            }

            if (de.Properties == null || !de.Properties.Contains(property))
            {
                return null;
            }
            return de.Properties[property].Value;
        }

        /// <summary>
        /// Replaces the whole property value on the named directory and commits, then commits and
        /// closes the root passed in; an absent name does nothing.
        /// </summary>
        private static void SetProperty(string name, string property, object value, DirectoryEntry rootDirectory)
        {
            if (Exists(name, rootDirectory))
            {
                DirectoryEntry de = rootDirectory.Children.Find(name, "IIsWebVirtualDir");
                de.Properties[property].Value = value;
                de.CommitChanges();
                de.Close();
                rootDirectory.CommitChanges();
                rootDirectory.Close();
            }
        }

        /// <summary>
        /// Adds one entry to a virtual directory's ScriptMaps unless one with the same extension,
        /// DLL, flags and verbs is already there, dropping entries for the same extension and DLL
        /// with other settings; errors are caught and shown, so a failing map doesn't stop the
        /// caller.
        /// </summary>
        private static void AddScriptMap(string name, string ext, string app, string method, bool script, bool checkExists, DirectoryEntry rootDirectory)
        {
            try
            {
                //保证脚本的扩展名以. 或 *开头，并且是小写的
                if (!ext.StartsWith(".") && !ext.StartsWith("*"))
                    ext = "." + ext;
                // Lowercasing lets the StartsWith checks below, which also lowercase the stored
                // entries, match regardless of case.
                ext = ext.ToLower();

                //解析出该脚本映射对应的标志
                //1(script) - 表示是否可以执行,值一定要包含，否则会导致 “脚本内存映射” 窗体打开异常
                //4(checkExists) - 表示是否校验如果文件不存在，则没有执行的能力
                int flags = 0;
                // With script true and checkExists false, as every call here passes, flags is 1.
                if (script && checkExists != false)
                    flags = 5;
                else if (script)
                    flags = 1;
                else if (checkExists)
                    flags = 4;

                //生成新的脚本映射: 扩展名 执行脚本 执行行为 flag
                //如果设置了执行行为,则"扩展名 执行脚本 执行行为 flag",否则 "扩展名 执行脚本 flag"
                string scriptMap = null == method || method.Trim().Length <= 0 ? string.Format("{0},{1},{2}", ext, app, flags) : string.Format("{0},{1},{2},{3}", ext, app, flags, method);

                //获取当前脚本映射列表
                object cur = GetProperty(name, "ScriptMaps", rootDirectory);
                // A string value means exactly one map is stored, and null means the directory or
                // property is missing; both return without writing, so such a directory gets no
                // new map.
                if (cur == null || cur.GetType().Equals(typeof(string)))
                {
                    return;
                }
                System.Collections.ArrayList scriptMapCurrentInfo = new System.Collections.ArrayList((object[])cur);


                //扩展名和脚本。这两个属性是惟一的
                //如下面的就不可以存在
                //.aspx C:\WINDOWS\Microsoft.NET\Framework\v2.0.50727\aspnet_isapi.dll,0,1,GET,HEAD,POST,DEBUG
                //.aspx C:\WINDOWS\Microsoft.NET\Framework\v2.0.50727\aspnet_isapi.dll,0,1,GET,HEAD,POST,DEBUG
                string extAndApp = ext + "," + app;
                // For .do, extAndApp is
                // .do,<windir>\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll and scriptMap
                // adds ,1,GET,HEAD,POST,DEBUG. The first stored entry starting with scriptMap sets
                // exists; any other entry for that extension and DLL, including repeated copies,
                // is removed, and i-- keeps the index on the element that moved into the gap.
                bool exists = false;
                for (int i = 0; i < scriptMapCurrentInfo.Count; i++)
                {
                    if (((string)scriptMapCurrentInfo[i]).ToLower().StartsWith(extAndApp.ToLower()))
                    {
                        //如果文件已经存在，且属性配置匹配，则不重新配置
                        if (((string)scriptMapCurrentInfo[i]).ToLower().StartsWith(scriptMap.ToLower()) && !exists)
                        {
                            exists = true;
                        }
                        //如果文件存在，但是属性不是配置匹配的，则移除原来的设置
                        else
                        {
                            scriptMapCurrentInfo.RemoveAt(i);
                            i--;
                        }
                    }
                }

                // The list is written back, with the new map appended, only when no match was
                // found; otherwise the removals made above are not saved.
                if (!exists)
                {
                    scriptMapCurrentInfo.Add(scriptMap);
                    SetProperty(name, "ScriptMaps", scriptMapCurrentInfo.ToArray(typeof(object)), rootDirectory);
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(string.Format("添加" + ext + "异常", ex.ToString()));
            }
        }
    }
}
