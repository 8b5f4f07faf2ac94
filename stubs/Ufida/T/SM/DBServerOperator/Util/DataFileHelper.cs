// Stand-in for the platform's data-file helper (Ufida.T.SM.DBServerOperator.Util.DataFileHelper): unpacks a zip file (SharpZipLib).
using System;
using ICSharpCode.SharpZipLib.Zip;

namespace Ufida.T.SM.DBServerOperator.Util
{
    public class DataFileHelper
    {
        /// <summary>Unpacks the zip into the folder, keeping the zip; false when it can't be read.</summary>
        public bool DecompressionWithoutDel(string zipFile, string directory)
        {
            try
            {
                new FastZip().ExtractZip(zipFile, directory, null);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
