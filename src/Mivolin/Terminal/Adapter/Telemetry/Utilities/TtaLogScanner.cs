/*
 * Finds the newest POS information across every user's terminal adapter logs. The default overload
 * takes the users root as the parent of PUBLIC or USERPROFILE. For each user folder, it collects
 * every file matching TTALog.txt* anywhere under the given subfolder. It sorts the files by last
 * write time, newest first, and asks the parser for each in turn until one yields a result.
 * Unreadable folders and files are skipped. Null is returned when nothing matches.
 */
using System.Collections.Generic;
using System.IO;
using Mivolin.Common.Settings;
using Mivolin.Integ.Domain;

namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public class TtaLogScanner : ITtaLogScanner
    {
        private TtaLogPosInfoParser _parser;
        private log4net.ILog _logger;

        public TtaLogScanner(log4net.ILog _logger)
        {
            _parser = new TtaLogPosInfoParser();
            this._logger = _logger;
        }

        public POSInformation ScrapeMostRecentPosInformation()
        {
            // If neither environment variable is set, the null path makes DirectoryInfo throw
            // ArgumentNullException.
            return ScrapeMostRecentPosInformation(GetUserDirectory(), "Mivolin Terminal Adapter");
        }

        public POSInformation ScrapeMostRecentPosInformation(string baseUserDirectory, string subFolder)
        {
            _logger.Info("Scanning user directories under " + baseUserDirectory + " for POS information.");

            var directory = new DirectoryInfo(baseUserDirectory);
            var logFiles = new List<FileInfo>();
            // Only the per-user subfolder search is guarded; a failure listing the root's
            // directories propagates.
            foreach (var userDir in directory.GetDirectories())
            {
                var userSubDir = new DirectoryInfo(Path.Combine(userDir.FullName, subFolder));
                if (userSubDir.Exists) {
                    try {
                        // The trailing wildcard also picks up rotated files such as TTALog.txt.1.
                        logFiles.AddRange(userSubDir.GetFiles("TTALog.txt*", SearchOption.AllDirectories));
                    } catch(System.Exception) { /* Could not check the dir, ignore it */ }
                }
            }

            // Comparing b to a sorts in descending order, so the most recently written file is
            // parsed first.
            logFiles.Sort((a, b) => b.LastWriteTime.CompareTo(a.LastWriteTime));
            foreach (var file in logFiles)
            {
                try
                {
                    var posInfo = _parser.ParseTTALog(file.FullName);
                    if (posInfo != null)
                    {
                        return posInfo;
                    }
                } catch (System.Exception e) {
                    // Just try the next file
                    _logger.Info("Error reading " + file.FullName + ". Message was " + e.Message);
                }
            }

            _logger.Info("Could not find any log files to scan for POS information");
            return null;
        }

        private string GetUserDirectory()
        {
            // PUBLIC is tried first. A value such as C:\Users\Public yields its parent, C:\Users.
            var locations = new []{"PUBLIC", "USERPROFILE"};
            foreach (var location in locations)
            {
                var locationValue = System.Environment.GetEnvironmentVariable(location);
                if (locationValue != null)
                {
                    DirectoryInfo usersFolder = Directory.GetParent(locationValue);
                    return usersFolder.FullName;
                }
            }
            return null;
        }
    }
}
