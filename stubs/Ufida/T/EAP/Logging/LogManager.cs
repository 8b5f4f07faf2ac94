// Stand-in for the platform's log manager (Ufida.T.EAP.Logging.LogManager): a plain logger writing
// "time level name message" lines to standard error (the site's server log, the test output).
using System;

namespace Ufida.T.EAP.Logging
{
    public static class LogManager
    {
        public static ILog GetLogger(Type type)
        {
            return new Logger(type.FullName);
        }

        public static ILog GetLogger(string name)
        {
            return new Logger(name);
        }

        private class Logger : ILog
        {
            private readonly string name;

            public Logger(string name)
            {
                this.name = name;
            }

            public void Warn(object message) { Write("WARN", message); }
            public void Error(object message) { Write("ERROR", message); }

            private void Write(string level, object message)
            {
                Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff") + " " + level + " " + name + " - " + message);
            }
        }
    }
}
