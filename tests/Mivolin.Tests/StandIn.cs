using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Mivolin.Tests
{
    /// <summary>
    /// Reads and steers the server stand-in that stubs/standins starts (see stubs/server/server.py).
    /// </summary>
    public static class StandIn
    {
        public static readonly string Folder = Environment.GetEnvironmentVariable("MIVOLIN_STANDIN") ?? "/tmp/mivolin-standin";
        private static readonly string Received = Path.Combine(Folder, "server", "received");
        private static readonly string FailFile = Path.Combine(Folder, "server", "fail");
        private static readonly string WithheldFile = Path.Combine(Folder, "server", "withheld");

        static StandIn()
        {
            // Every request goes through the one proxy, so one process's requests share its
            // connections; the programs leave some responses open, and a test runs many programs.
            System.Net.ServicePointManager.DefaultConnectionLimit = 64;
        }

        /// <summary>
        /// Forgets what was received and stops failing endpoints.
        /// </summary>
        public static void Reset()
        {
            if (Directory.Exists(Received))
                Directory.Delete(Received, true);
            File.Delete(FailFile);
            File.Delete(WithheldFile);
            Release("1.0.1");
        }

        /// <summary>
        /// The version the servers offer; null for none.
        /// </summary>
        public static void Release(string version)
        {
            File.WriteAllText(Path.Combine(Folder, "server", "release"), version ?? "");
        }

        public static void Withhold(string ttaId)
        {
            File.AppendAllText(WithheldFile, ttaId + "\n");
        }

        public static string[] MsiexecRuns()
        {
            var log = Path.Combine(Folder, "msiexec.log");
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        public static void Fail(string endpoint, int status = 500)
        {
            File.AppendAllText(FailFile, endpoint + " " + status + "\n");
        }

        public static JObject[] ReceivedBy(string endpoint)
        {
            if (!Directory.Exists(Received))
                return new JObject[0];
            return Directory.GetFiles(Received, "*-" + endpoint + ".json").OrderBy(f => f)
                .Select(f => JObject.Parse(File.ReadAllText(f))).ToArray();
        }

        public static string UploadedFile(string name)
        {
            return Path.Combine(Received, "files", name);
        }
    }
}
