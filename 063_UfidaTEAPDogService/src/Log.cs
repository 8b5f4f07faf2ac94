/*
 * Both methods pass the message unchanged to Trace.WriteLine, so it reaches whatever trace
 * listeners the process has configured.
 */
using System.Diagnostics;

namespace Ufida.T.EAP.Dog.Service
{
    /// <summary>
    /// 加密锁日志：写到 Trace 的监听者
    /// </summary>
    internal static class Log
    {
        public static void WriteLog(string message)
        {
            Trace.WriteLine(message);
        }

        public static void WriteLogtest(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
