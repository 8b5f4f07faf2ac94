using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Services.Tests
{
    /// <summary>A service program of a part started under mono-service from its build folder (as scripts/*.sh do), and stopped.</summary>
    public class MonoService : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "svc-" + Guid.NewGuid().ToString("N"));
        private readonly int pid;

        /// <param name="environment">names and values of settings; a value's {0} is the service's own folder</param>
        public MonoService(string part, string exe, int port, params string[] environment)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            string dir = Path.GetFullPath(Path.Combine(bin, "../../../../..", part, "bin", Path.GetFileName(Path.GetDirectoryName(bin)), "net48"));
            Directory.CreateDirectory(Folder);
            var start = new ProcessStartInfo("mono-service", $"-l:{Folder}/lock -d:{dir} {dir}/{exe}") { UseShellExecute = false };
            for (int i = 0; i < environment.Length; i += 2)
                start.EnvironmentVariables[environment[i]] = string.Format(environment[i + 1], Folder);
            Process.Start(start).WaitForExit();
            Until(() => File.Exists(Folder + "/lock") && File.ReadAllText(Folder + "/lock").Trim() != "");
            pid = int.Parse(File.ReadAllText(Folder + "/lock"));
            Until(() => Listens(port));
        }

        /// <summary>Whether a socket listens on the port (read from /proc, so that no connection is made to the service).</summary>
        public static bool Listens(int port)
        {
            return File.ReadAllLines("/proc/net/tcp").Skip(1).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Any(f => f[3] == "0A" && f[1].EndsWith(":" + port.ToString("X4")));
        }

        public bool Running
        {
            get { return Directory.Exists("/proc/" + pid); }
        }

        public void Dispose()
        {
            if (Running)
                Process.Start("kill", pid.ToString()).WaitForExit();
            Until(() => !Running);
            Directory.Delete(Folder, true);
        }

        private static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++)
                Thread.Sleep(200);
            if (!condition())
                throw new TimeoutException();
        }
    }
}
