/*
 * Finds the last POS information line in a log file and returns its vendor, name, version and site
 * reference. The log is copied to a temporary file, and the lines are read from there and scanned
 * from the end, so the newest matching entry wins. It returns null when no line matches. Copy and
 * read errors pass to the caller after the temp file is deleted.
 */
using Mivolin.Integ.Domain;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public class TtaLogPosInfoParser
    {
        public POSInformation ParseTTALog(string logPath)
        {
            POSInformation info = null;
            
            string path = Path.GetTempFileName();
            try
            {
                File.Copy(logPath, path, true);
                string[] lines = File.ReadAllLines(path);

                for (var i = lines.Length - 1; i >= 0; i--)
                {
                    info = TryParsePosInformation(lines[i]);
                    if (info != null) break;
                }
            }
            finally
            {
                // Also run if copying or reading throws, so no temporary file is left behind.
                File.Delete(path);
            }

            return info;
        }

        private POSInformation TryParsePosInformation(string line)
        {
            // Group 1 is the leading text and is ignored. Values cannot contain a single quote,
            // and the line must end straight after the Site Ref value.
            var regex = new Regex(@"^(.+?) - POSInformation - Vendor: '([^']*)', Name: '([^']*)', Version: '([^']*)', Site Ref: '([^']*)'$");
            var match = regex.Match(line);
            if (match.Success)
            {
                var vendor = match.Groups[2];
                var name = match.Groups[3];
                var version = match.Groups[4];
                var siteref = match.Groups[5];

                return new POSInformation(vendor.ToString(), name.ToString(), version.ToString(), siteref.ToString());
            }
            return null;
        }
    }
}
