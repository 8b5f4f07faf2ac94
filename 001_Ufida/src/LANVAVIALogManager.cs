/*
 * Appends timestamped lines to a log file whose path comes from Constants.getAbsolutePath and is
 * stored in a static field on the first call. Before each write, checkFile makes sure the file's
 * folder and the file itself exist. Each Log call then opens the file in append mode, writes one
 * line and closes it, so no file handle is held between calls.
 */
using System;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using Ufida.T.EAP.Aop.Util;

public class LANVAVIALogManager
{
    private static String logFileName;

    public LANVAVIALogManager()
    {

    }
   
    /**
     * 记录log
     * @param msg
     */
    public static void Log(String msg)
    {
        if (logFileName == null)
        {
            logFileName = Constants.getAbsolutePath("logs/LANVAVIALog.log");
        }
        String logFile = logFileName;
        //判断该文件是否存在
        checkFile(logFile);
        // Only the write is inside the try: exceptions from checkFile reach the caller, while
        // write failures are dropped without a trace.
        try 
        {
            using (StreamWriter linesw = new StreamWriter(logFile, true, Encoding.Default))
            {
                // DateTime.Now.ToString() follows the server's current culture, so a message "sync
                // ok" becomes the local date and time followed by " [sync ok]".
                String logmsg = System.DateTime.Now.ToString() + " [" + msg + "]";
                linesw.WriteLine(logmsg);
                linesw.Flush();
                linesw.Close();
            }
        }
        catch ( Exception ) {}
    }
    /**
     * 创建文件
     * @param fileName
     */
    private static void CreateFile(string fileName)
    {
        using (FileStream fs=new FileStream(fileName,FileMode.Create))
        {
           fs.Close();
        }
    }
    private static void checkFile(String logFile)
    {
        String path = getPath(logFile);

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        if (!File.Exists(logFile))
        {
            CreateFile(logFile);
        }
    }
    /// <summary>
    /// Returns the text before the last forward slash, or failing that before the last backslash;
    /// for example "C:\app/logs/LANVAVIALog.log" gives "C:\app/logs", and a name with no separator
    /// gives null.
    /// </summary>
    private static string getPath(string fileName)
    {
        if (fileName == null) 
        {
            return null;
        }
        
        int pos = -1;
        if (pos == -1)
        {
            pos = fileName.LastIndexOf(@"/");

        }
        if (pos == -1)
        {
            pos = fileName.LastIndexOf(@"//");
        }
        if (pos == -1)
        {
            pos = fileName.LastIndexOf(@"\");
        }
        string path = null;
        if (pos != -1)
        {
            path = fileName.Substring(0, pos);
        }
        return path;
    }
}
