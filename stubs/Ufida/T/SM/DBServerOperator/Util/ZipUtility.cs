// Stand-in for the platform's zip helper (Ufida.T.SM.DBServerOperator.Util.ZipUtility): zips a folder into a file.
using System.IO;
using System.IO.Compression;

namespace Ufida.T.SM.DBServerOperator.Util
{
    public class ZipUtility
    {
        public string FolderToZIP { get; set; }
        public string FileNameZipped { get; set; }

        /// <summary>Zips the files of FolderToZIP (and its subfolders) into FileNameZipped, replacing it.</summary>
        public void ZipFolder()
        {
            if (File.Exists(FileNameZipped))
                File.Delete(FileNameZipped);
            ZipFile.CreateFromDirectory(FolderToZIP, FileNameZipped);
        }
    }
}
