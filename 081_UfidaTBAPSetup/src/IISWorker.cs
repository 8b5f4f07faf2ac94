/*
 * Returns the Path of the IIsWebVirtualDir child named "root" (case-insensitive) under the given
 * site entry. The result is an empty string when no such child exists or its Path is null.
 */
using System;
using System.DirectoryServices;
namespace Ufida.T.BAP.Setup
{
    public class IISWorker
    {
        public static string GetWebsitePhysicalPath(DirectoryEntry rootEntry)//网站目录节;
        {
            string strReturn="";

            foreach (DirectoryEntry subEntry in rootEntry.Children)
            {
                if (subEntry.SchemaClassName == "IIsWebVirtualDir" && subEntry.Name.ToLower()=="root")//查找设置了 应用程序(ASP).节点;
                {

                    if(subEntry.Properties["Path"].Value!=null)
                    {
                        strReturn=subEntry.Properties["Path"].Value.ToString();
                    }
                    else
                    {
                        strReturn="";
                    }
                }
            }

            return strReturn;

        }
    }
}
