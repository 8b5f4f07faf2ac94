using System;
using System.DirectoryServices;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Collections.Generic;


namespace Ufida.T.BAP.Setup
{
    /// <summary>
    /// Static class with no fields, so it keeps no state between calls; each member works only on
    /// the DirectoryEntry passed in or created inside Hander.
    /// </summary>
    public static class IIS5_1Handler
    {

        /// <summary>
        /// Returns the IIsWebVirtualDir child called name, or null when Exists finds no child with
        /// that exact name; Exists has already committed and closed rootDirectory before Find reads
        /// from it again.
        /// </summary>
        private static DirectoryEntry GetProperties(string name, DirectoryEntry rootDirectory)
        {
            if (IIS5_1Handler.Exists(name, rootDirectory))
            {
                return rootDirectory.Children.Find(name, "IIsWebVirtualDir");
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Yields null both when the virtual directory is missing and when the property holds no
        /// value, and callers cannot tell these two cases apart.
        /// </summary>
        private static object GetProperty(string name, string property, DirectoryEntry rootDirectory)
        {
            DirectoryEntry properties = IIS5_1Handler.GetProperties(name, rootDirectory);
            if (properties == null)
            {
                return null;
            }
            return properties.Properties[property].Value;
        }


        /// <summary>
        /// Adds or replaces one ScriptMaps entry of the form ext,app,flags[,verbs]; with Hander's
        /// arguments it builds
        /// ".do,&lt;windir&gt;\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll,1,GET,HEAD,POST,DEBUG".
        /// </summary>
        private static void AddScriptMap(string name, string ext, string app, string method, bool script, bool checkExists, DirectoryEntry rootDirectory)
        {
            
            try
            {

                // An extension without a leading dot gets one, so "cell" becomes ".cell"; the "*"
                // wildcard is left as given.
                if (!ext.StartsWith(".") && !ext.StartsWith("*"))
                {
                    ext = "." + ext;
                }
                // The extension is stored lowercased, so "CELL" and ".Cell" both end up as
                // ".cell".
                ext = ext.ToLower();
                // flags is a bit set: script adds 1 and checkExists adds 4, giving 5, 1, 4 or 0;
                // Hander passes true and false, which gives 1.
                int flags;
                if (script && checkExists != false)
                {
                    flags = 5;
                }
                else
                {
                    if (script)
                    {
                        flags = 1;
                    }
                    else
                    {
                        flags = (checkExists ? 4 : 0);
                    }
                }
                string newValue;
                // The verb list is appended only when it has non-blank text; otherwise the entry
                // has just three fields.
                if (method != null && method.Trim().Length > 0)
                {
                    newValue = string.Format("{0},{1},{2},{3}", new object[]
                    {
                        ext,
                        app,
                        flags,
                        method
                    });
                }
                else
                {
                    newValue = string.Format("{0},{1},{2}", ext, app, flags);
                }
                // The current list is copied into an ArrayList so entries can be removed and
                // added; when the directory is missing GetProperty returns null, the ArrayList
                // constructor throws, and the catch below handles it.
                ArrayList arrayList = new ArrayList((object[])IIS5_1Handler.GetProperty(name, "ScriptMaps", rootDirectory));
                // Old entries match on extension plus executable path, compared
                // case-insensitively, so a mapping of the same extension to a different executable
                // stays alongside the new one.
                string extAndApp = ext + "," + app;
                for (int i = 0; i < arrayList.Count; i++)
                {
                    if (((string)arrayList[i]).ToLower().StartsWith(extAndApp.ToLower()))
                    {
                        arrayList.RemoveAt(i);
                    }
                }
                // The new entry is appended at the end of the list.
                arrayList.Add(newValue);
                // The list is written back as an object[], the same shape ScriptMaps was read as,
                // and SetProperty replaces the whole list at once.
                IIS5_1Handler.SetProperty(name, "ScriptMaps", arrayList.ToArray(typeof(object)), rootDirectory);

            }
            catch (Exception ex)
            {
                // Failures are shown in a message box and not rethrown, so Hander goes on with its
                // next mapping.
                MessageBox.Show(string.Format("添加*.cell异常", ex.ToString()));
            }
        }
        
        /// <summary>
        /// 是否存在指定名称的子目录
        /// </summary>
        /// <param name="name"></param>
        /// <param name="rootDirectory"></param>
        /// <returns></returns>
        private static bool Exists(string name, DirectoryEntry rootDirectory)
        {
            // Compares names exactly and case-sensitively over all children, of any schema class;
            // Exist, by contrast, looks only for IIsWebVirtualDir children.
            bool exist = false;
            DirectoryEntries entries = rootDirectory.Children;
            foreach (DirectoryEntry entry in entries)
            {
                if (entry.Name == name)
                    exist = true;
            }
            // rootDirectory is committed and closed here, so any pending changes on it are written
            // as a side effect of this check.
            rootDirectory.CommitChanges();
            rootDirectory.Close();
            return exist;  
        }  
        /// <summary>
        /// Writes one property on virtual directory name and commits both entries; does nothing
        /// when Exists finds no child of that name.
        /// </summary>
        private static void SetProperty(string name, string property, object value, DirectoryEntry rootDirectory)
        {
            if (IIS5_1Handler.Exists(name, rootDirectory))
            {
                DirectoryEntry directoryEntry = rootDirectory.Children.Find(name, "IIsWebVirtualDir");
                // Assigning Value replaces all existing values of the property.
                directoryEntry.Properties[property].Value = value;
                directoryEntry.CommitChanges();
                directoryEntry.Close();
                rootDirectory.CommitChanges();
                rootDirectory.Close();
            }
        }
        /// <summary>
        /// 判断指定的目录是否存在
        /// </summary>
        /// <param name="dirname"></param>
        /// <param name="rootDirectory"></param>
        /// <returns></returns>
        public  static bool  Exist(string dirname, DirectoryEntry rootDirectory)
        {
            // Relies on Find, which throws when no matching child exists; the empty catch below
            // turns that into false.
            bool returnvalue = false;
            try
            {
                if (rootDirectory != null)
                {
                    DirectoryEntry directory = rootDirectory.Children.Find(dirname, "IIsWebVirtualDir");
                    returnvalue = (directory != null);
                }
                // A null rootDirectory makes these calls throw, and the catch then also returns
                // false.
                rootDirectory.CommitChanges();
                rootDirectory.Close();
            }
            catch
            {
            }
            return returnvalue;
        }
        /// <summary>
        /// 按照规范配置IIS
        /// </summary>
        public static void Hander()
        {
            // This single catch swallows every exception, so a failure at any step, registry or
            // IIS, silently ends the rest of the configuration.
            try
            {
                RegistryKey LocalMachine = Registry.LocalMachine;
                if (LocalMachine != null)
                {
                    // 限制匿名用户枚举账户和共享
                    RegistryKey SYSTEMCurrentControlSetControlLsa = LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa", true);
                    // OpenSubKey returns null when the key is missing, and the exception that
                    // follows lands in the outer catch.
                    SYSTEMCurrentControlSetControlLsa.SetValue("restrictanonymous", 1, RegistryValueKind.DWord);
                    SYSTEMCurrentControlSetControlLsa.Close();
                    
                    // 不暴露磁盘的默认共享，如果要暴露，则要设置1（默认值）
                    RegistryKey registrykeymachine = LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\lanmanserver\parameters", true);
                    registrykeymachine.SetValue("AutoShareWks", 0, RegistryValueKind.DWord);
                    registrykeymachine.SetValue("AutoShareServer", 0, RegistryValueKind.DWord);
                    registrykeymachine.Close();

                    LocalMachine.Close();
                }

                // Only the search below sets virDirectory.
                DirectoryEntry virDirectory = null;
                DirectoryEntry root = new DirectoryEntry("IIS://localhost/W3SVC");
                DirectoryEntries totalWeb = root.Children;
                DirectoryEntries childWeb = null;
                DirectoryEntry web = null;
                DirectoryEntries virWeb = null;
               
                // This takes the ROOT of the first site that contains a child named "Melrilin".
                // virDirectory stays null when no site has one.
                foreach (DirectoryEntry oWeb in totalWeb)
                {
                    // Each site under W3SVC is opened by its own path, and only the children of
                    // its ROOT are searched for the folder.
                    string sPath = "IIS://localhost/W3SVC/" + oWeb.Name;
                    web = new DirectoryEntry(sPath);
                    virWeb = web.Children;
                    foreach (DirectoryEntry vWeb in virWeb)
                    {
                        if (vWeb.Name == "ROOT")
                        {
                            childWeb = vWeb.Children;
                            foreach (DirectoryEntry cWeb in childWeb)
                            {
                                if (cWeb.Name == "Melrilin")
                                {
                                    // virDirectory points at the site's ROOT and not at Melrilin,
                                    // because each application folder below is looked up as a
                                    // child of it.
                                    sPath = "IIS://localhost/W3SVC/" + oWeb.Name + "/ROOT";
                                    virDirectory = new DirectoryEntry(sPath);
                                    break;
                                }
                            }
                            if (virDirectory != null)
                                break;
                        }

                    }
                    if (virDirectory != null)
                        break;
                }
                root.Close();
                web.Close();
                // When no site has a Melrilin folder, the five per-folder blocks are skipped, but
                // the script maps below still run.
                if (virDirectory != null)
                {
                    string sysDirPath = System.Environment.ExpandEnvironmentVariables(@"%windir%");
                    // Exist commits and closes virDirectory, and Children.Find then reads from the
                    // same entry again.
                    bool bHaveDir = IIS5_1Handler.Exist("YWTPRO", virDirectory);
                    if (bHaveDir)// 存在YWTPro目录
                    {
                        DirectoryEntry YWTProDir = virDirectory.Children.Find("YWTPRO", "IIsWebVirtualDir");
                        // Indexing [0] overwrites the first value of each property; the same six
                        // settings are repeated for each of the five folders.
                        YWTProDir.Properties["DefaultDoc"][0] = "login.aspx";
                        YWTProDir.Properties["EnableDefaultDoc"][0] = true;
                        YWTProDir.Properties["DontLog"][0] = true;
                        YWTProDir.Properties["HttpExpires"][0] = "D,0x1E13380";
                        YWTProDir.Properties["AuthAnonymous"][0] = true;
                        YWTProDir.Properties["HttpCustomHeaders"][0] = "X-Powered-By: ASP.NET";
                        YWTProDir.CommitChanges();
                        YWTProDir.Close();

                    }
                    // Each of the five blocks is independent, so a missing folder skips only its
                    // own block.
                    bHaveDir = IIS5_1Handler.Exist("Melrilin", virDirectory);
                    if (bHaveDir)// 存在Tplus目录
                    {
                        DirectoryEntry MelrilinDir = virDirectory.Children.Find("Melrilin", "IIsWebVirtualDir");
                        MelrilinDir.Properties["DefaultDoc"][0] = "login.aspx";
                        MelrilinDir.Properties["EnableDefaultDoc"][0] = true;
                        MelrilinDir.Properties["DontLog"][0] = true;
                        MelrilinDir.Properties["HttpExpires"][0] = "D,0x1E13380";
                        MelrilinDir.Properties["AuthAnonymous"][0] = true;
                        MelrilinDir.Properties["HttpCustomHeaders"][0] = "X-Powered-By: ASP.NET";
                        MelrilinDir.CommitChanges();
                        MelrilinDir.Close();
                    }
                    bHaveDir = IIS5_1Handler.Exist("CGTSTD", virDirectory);
                    if (bHaveDir)// 存在CGTSTD目录
                    {
                        DirectoryEntry CGTSTDDir = virDirectory.Children.Find("CGTSTD", "IIsWebVirtualDir");
                        CGTSTDDir.Properties["DefaultDoc"][0] = "login.aspx";
                        CGTSTDDir.Properties["EnableDefaultDoc"][0] = true;
                        CGTSTDDir.Properties["DontLog"][0] = true;
                        CGTSTDDir.Properties["HttpExpires"][0] = "D,0x1E13380";
                        CGTSTDDir.Properties["AuthAnonymous"][0] = true;
                        CGTSTDDir.Properties["HttpCustomHeaders"][0] = "X-Powered-By: ASP.NET";
                        CGTSTDDir.CommitChanges();
                        CGTSTDDir.Close();
                    }
                    bHaveDir = IIS5_1Handler.Exist("CWTPRO", virDirectory);
                    if (bHaveDir)// 存在CWTPRO目录
                    {
                        DirectoryEntry CWTPRODir = virDirectory.Children.Find("CWTPRO", "IIsWebVirtualDir");
                        CWTPRODir.Properties["DefaultDoc"][0] = "login.aspx";
                        CWTPRODir.Properties["EnableDefaultDoc"][0] = true;
                        CWTPRODir.Properties["DontLog"][0] = true;
                        CWTPRODir.Properties["HttpExpires"][0] = "D,0x1E13380";
                        CWTPRODir.Properties["AuthAnonymous"][0] = true;
                        CWTPRODir.Properties["HttpCustomHeaders"][0] = "X-Powered-By: ASP.NET";
                        CWTPRODir.CommitChanges();
                        CWTPRODir.Close();
                    }
                    bHaveDir = IIS5_1Handler.Exist("CWTPOP", virDirectory);
                    if (bHaveDir)// 存在CWTPOP目录
                    {
                        DirectoryEntry CWTPOPDir = virDirectory.Children.Find("CWTPOP", "IIsWebVirtualDir");
                        CWTPOPDir.Properties["DefaultDoc"][0] = "login.aspx";
                        CWTPOPDir.Properties["EnableDefaultDoc"][0] = true;
                        CWTPOPDir.Properties["DontLog"][0] = true;
                        CWTPOPDir.Properties["HttpExpires"][0] = "D,0x1E13380";
                        CWTPOPDir.Properties["AuthAnonymous"][0] = true;
                        CWTPOPDir.Properties["HttpCustomHeaders"][0] = "X-Powered-By: ASP.NET";
                        CWTPOPDir.CommitChanges();
                        CWTPOPDir.Close();
                    }
                    virDirectory.CommitChanges();
                    virDirectory.Close();

                }
                //virDirectory可能为空，所以另外取信息
                List<IISVirDirStruct> lstVirDir = IISVirDirInfo.GetIISVirDirInfo();
                // Each item supplies a site name, used to open that site's ROOT, and the name of a
                // virtual directory beneath it.
                foreach (IISVirDirStruct item in lstVirDir)
                {
                    // The expanded Windows directory is the base for the v4.0.30319
                    // aspnet_isapi.dll path.
                    string sysDirPath = System.Environment.ExpandEnvironmentVariables(@"%windir%");
                    virDirectory = new DirectoryEntry("IIS://localhost/W3SVC/" + item.IISRootName + "/ROOT");
                    Console.WriteLine(item.IISVirName);
                    // Each call reads and rewrites ScriptMaps again, so the three calls apply in
                    // order and each one sees the previous call's result.
                    AddScriptMap(item.IISVirName, ".do", sysDirPath + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, virDirectory);
                    AddScriptMap(item.IISVirName, ".cell", sysDirPath + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, virDirectory);
                    // "*" keeps no leading dot, because AddScriptMap leaves a star-prefixed
                    // extension as given.
                    AddScriptMap(item.IISVirName, "*", sysDirPath + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, virDirectory);
                    // This site's ROOT entry is committed and closed before the next item opens a
                    // new one.
                    virDirectory.CommitChanges();
                    virDirectory.Close();
                }

            }
            catch
            {
            }
        }
    }
}
