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

        /// <summary>
        /// Forgets what was received and stops failing endpoints.
        /// </summary>
        public static void Reset()
        {
            if (Directory.Exists(Received))
                Directory.Delete(Received, true);
            File.Delete(FailFile);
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
