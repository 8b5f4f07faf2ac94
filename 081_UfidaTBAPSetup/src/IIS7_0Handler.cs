using System;
using System.Diagnostics;
using System.DirectoryServices;
using Microsoft.Win32;
using System.Collections.Generic;
using Microsoft.Web.Administration;
using System.Windows.Forms;

namespace Ufida.T.BAP.Setup
{
    public static class IIS7_0Handler
    {
        /// <summary>
        /// The empty catch ends the method silently, so a failure in any step skips all later ones
        /// with no message, unlike Handle in IIS6_0Handler.
        /// </summary>
        public static void Hander()
        {
            try
            {
                RegistryKey tmpRegkey;
                RegistryKey regKeyLocalMachine = Registry.LocalMachine;

                tmpRegkey = regKeyLocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa", true);
                // OpenSubKey returns null for a missing key; the check skips that write instead of
                // throwing.
                if (tmpRegkey != null)
                {
                    tmpRegkey.SetValue("restrictanonymous", 1, RegistryValueKind.DWord);
                    tmpRegkey.Close();
                }
                tmpRegkey = regKeyLocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\lanmanserver\parameters", true);
                if (tmpRegkey != null)
                {
                    tmpRegkey.SetValue("AutoShareWks", 0, RegistryValueKind.DWord);
                    tmpRegkey.SetValue("AutoShareServer", 0, RegistryValueKind.DWord);
                    tmpRegkey.Close();
                }
                regKeyLocalMachine.Close();

                // These run in a fixed order before the script maps; the two helpers shown here
                // catch their own errors, so they don't stop the steps after them.
                IIS7Later_xCompressionSet.CompressionDetailSet();
                IIS7Later_xAnonymousAuthentication.AnonymousAuthenticationSet();
                IIS7Later_xCustomHeaderSet.customHttpHeaders();
                IIS7Later_xLogSet.LogDetailSet();
                IIS7Later_StartIsapiCgiFeature.StartIsapiCgiFeature();

                {
                    //配置虚拟目录
                    List<IISVirDirStruct> iis = IISVirDirInfo.GetIISVirDirInfo();
                    foreach (IISVirDirStruct item in iis)
                    {
                        DirectoryEntry rootDirectory;
                        string windir = Environment.ExpandEnvironmentVariables("%windir%");
                        // A new root entry is built per item because SetProperty closes the root
                        // after each write.
                        rootDirectory = new DirectoryEntry(@"IIS://localhost/W3SVC/" + item.IISRootName + @"/ROOT");
                        Console.WriteLine(item.IISVirName);
                        AddScriptMap(item.IISVirName, ".do", windir + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, rootDirectory);
                        AddScriptMap(item.IISVirName, ".cell", windir + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, rootDirectory);
                        // "*" is kept without a dot, making a wildcard map that matches every
                        // extension.
                        AddScriptMap(item.IISVirName, "*", windir + @"\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll", "GET,HEAD,POST,DEBUG", true, false, rootDirectory);
                        rootDirectory.CommitChanges();
                        rootDirectory.Close();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 添加脚本映射，主要用于处理 scriptMap
        /// 添加的规则与 IIS7控制台对应，控制台上的设置项：扩展名 执行程序 验证脚本是否存在
        /// </summary>
        /// <param name="name">站点/虚拟目录名称</param>
        /// <param name="ext">待添加的脚本映射的扩展名，建议按照常规，以.开头，否则会自动添加</param>
        /// <param name="app">待添加的脚本映射的应用程序扩展名值，如D:\Windows\Microsoft.NET\Framework\v2.0.50727\aspnet_isapi.dll</param>
        /// <param name="method">指定应用向请求应用的方法,不填则任何方法都可以执行</param>
        /// <param name="script">扩展映射到的应用程序，是否允许执行，控制台上对应的是：执行脚本</param>
        /// <param name="checkExists">是否允许检查文件使用存在。这如果设置为 true，则要求文件必须存在，不存在则获取不到該扩展名的脚本映射信息</param>
        /// <param name="rootDirectory">应用程序站点root对象，此处不能传虚拟目录对象</param>
        private static void AddScriptMap(string name, string ext, string app, string method, bool script, bool checkExists, DirectoryEntry rootDirectory)
        {
            try
            {
                //保证脚本的扩展名以. 或 *开头，并且是小写的
                if (!ext.StartsWith(".") && !ext.StartsWith("*"))
                    ext = "." + ext;
                ext = ext.ToLower();

                //解析出该脚本映射对应的标志
                //1(script) - 表示是否可以执行,值一定要包含，否则会导致 “脚本内存映射” 窗体打开异常
                //4(checkExists) - 表示是否校验如果文件不存在，则没有执行的能力
                int flags = 0;
                // With script true and checkExists false, as all calls here pass, flags is 1.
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
                // A string means one stored map and null a missing directory or property; either
                // returns without writing.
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
                bool exists = false;
                // For .do, the first entry starting with the full scriptMap,
                // .do,<dll>,1,GET,HEAD,POST,DEBUG, sets exists; other entries for .do with the
                // same DLL are removed and i-- rechecks the shifted slot.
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

                // Nothing is written when a match exists, so removals made in the loop are then
                // not saved.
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

        /// <summary>
        /// 获取属性查询
        /// </summary>
        /// <param name="name">站点/虚拟目录名称</param>
        /// <param name="property">属性名</param>
        /// <param name="rootDirectory">应用程序站点root对象</param>
        /// <returns></returns>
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
        /// 属性设置
        /// </summary>
        /// <param name="name">站点/虚拟目录名称</param>
        /// <param name="property">属性名</param>
        /// <param name="value">属性值</param>
        /// <param name="rootDirectory">应用程序站点root对象</param>
        private static void SetProperty(string name, string property, object value, DirectoryEntry rootDirectory)
        {
            // Commits both the directory and the root, then closes the root the caller passed in.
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
        /// Exact, case-sensitive match over every child of any class, without stopping at the first
        /// hit.
        /// </summary>
        private static bool Exists(string name, DirectoryEntry rootDirectory)
        {
            bool returnvalue = false;
            DirectoryEntries entries = rootDirectory.Children;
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
        /// Returns null for an absent name, otherwise the virtual directory entry from Find.
        /// </summary>
        private static DirectoryEntry GetProperties(string name, DirectoryEntry rootDirectory)
        {
            if (Exists(name, rootDirectory))
            {
                return rootDirectory.Children.Find(name, "IIsWebVirtualDir");
            }
            return null;
        }
    }

    public static class IIS7Later_xCompressionSet
    {
        /// <summary>
        /// Both appcmd calls are run one after the other, without checking the exit code;
        /// exceptions only cover a failure to start them.
        /// </summary>
        public static void CompressionDetailSet()
        {
            try
            {
                //设置 使用 HTTP 压缩传输静态内容
                string systemDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = systemDir + @"\inetsrv\Appcmd.exe";
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                // Without a path, appcmd set config writes the server-wide configuration, enabling
                // static and dynamic compression everywhere that doesn't override it.
                psi.Arguments = "set config -section:urlCompression -doStaticCompression:true -doDynamicCompression:true";
                Process.Start(psi).WaitForExit();

                ProcessStartInfo psiDyCom = new ProcessStartInfo();
                psiDyCom.FileName = systemDir + @"\inetsrv\Appcmd.exe";
                psiDyCom.WindowStyle = ProcessWindowStyle.Hidden;
                // For the gzip scheme: static level 9 and dynamic level 1 on IIS's 0 to 10 scale,
                // files under 2700 bytes skipped, and compression paused above 70% CPU and resumed
                // below 50%, for both static and dynamic.
                psiDyCom.Arguments = "set config -section:httpCompression -[name='gzip'].staticCompressionLevel:9 -[name='gzip'].dynamicCompressionLevel:1 -minFileSizeForComp:2700 -DynamicCompressionEnableCpuUsage:50 -DynamicCompressionDisableCpuUsage:70 -staticCompressionEnableCpuUsage:50 -staticCompressionDisableCpuUsage:70";
                Process.Start(psiDyCom).WaitForExit();

            }
            catch
            { }
        }
    }

    public static class IIS7Later_xCustomHeaderSet
    {
        /// <summary>
        /// Adds X-Powered-By: ASP.NET to the custom headers of two configuration paths using
        /// appcmd's /+ collection-add syntax.
        /// </summary>
        public static void customHttpHeaders()
        {
            try
            {
                string systemDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = systemDir + @"\inetsrv\Appcmd.exe";
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                // The exit code is not read, so a failure here, such as the header already being
                // present, doesn't stop the second call.
                psi.Arguments = " set config \"Default Web Site/Melrilin\" -section:system.webServer/httpProtocol /+\"customHeaders.[name='X-Powered-By',value='ASP.NET']\"";
                Process.Start(psi).WaitForExit();

                // The same ProcessStartInfo is reused with new arguments. This targets a site
                // named Melrilin, while the call above targets the application under Default Web
                // Site.
                psi.Arguments = " set config \"Melrilin/Melrilin\" -section:system.webServer/httpProtocol /+\"customHeaders.[name='X-Powered-By',value='ASP.NET']\"";
                Process.Start(psi).WaitForExit();

                
            }
            catch
            { }
        }
    }
}
