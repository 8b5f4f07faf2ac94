/*
 * Lists the virtual directories found directly under each site's ROOT in the local IIS metabase.
 * For each one it records the directory name, its Path property and the owning site's node name.
 * IIS7_5Handler uses the site name to rebuild the ROOT path when it adds script maps.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
namespace Ufida.T.BAP.Setup
{
    public struct IISVirDirStruct
    {
        private string m_strVirName;
        private string m_strVirPath;
        private string m_strRootName;

        public string IISVirName
        {
            get { return m_strVirName; }
            set { m_strVirName = value; }
        }

        public IISVirDirStruct(string strVirName, string strVirPath, string strRootName)
        {
            m_strVirName = strVirName;
            m_strVirPath = strVirPath;
            m_strRootName = strRootName;
        }

        public string IISVirPath
        {

            get { return m_strVirPath; }
            set { m_strVirPath = value; }
        }

        public string IISRootName
        {

            get { return m_strRootName; }
            set { m_strRootName = value; }
        }
    }
    public class IISVirDirInfo
    {
        public static List<IISVirDirStruct> GetIISVirDirInfo()
        {
            List<IISVirDirStruct> listVirDirInfo = new List<IISVirDirStruct>();
            DirectoryEntry myIIS = new DirectoryEntry("IIS://localhost/w3svc");
            ////// Get the new To Use WebSite ID,Based the Max SiteID ++ //
            int counter = 1;
            // Only children whose schema class is IIsWebServer are treated as sites; other nodes
            // under w3svc are skipped.
            foreach (DirectoryEntry child in myIIS.Children)
            {
                if (child.SchemaClassName.Equals("IIsWebServer", StringComparison.OrdinalIgnoreCase))
                {
                    DirectoryEntry root = new DirectoryEntry(child.Path + "/ROOT");
                    foreach (DirectoryEntry child2 in root.Children)
                    {
                        if (child2.SchemaClassName.Equals("IIsWebVirtualDir", StringComparison.OrdinalIgnoreCase))
                        {
                            IISVirDirStruct subInfo = new IISVirDirStruct();
                            subInfo.IISVirName = child2.Name;
                            // A virtual directory without a Path value throws here. This method
                            // has no catch, so that ends the whole listing.
                            subInfo.IISVirPath = child2.Properties["Path"].Value.ToString();
                            subInfo.IISRootName = child.Name;
                            listVirDirInfo.Add(subInfo);
                        }
                    }

                    // A site node whose name is not numeric makes Convert.ToInt32 throw a
                    // FormatException.
                    int x = Convert.ToInt32(child.Name);
                    if (x >= counter)
                        counter = x + 1;
                }
            }

            return listVirDirInfo;
        }

    }
}
