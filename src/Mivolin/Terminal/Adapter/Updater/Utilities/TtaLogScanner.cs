/*
 * Finds the most recent POS information written to log files across user profile folders. Each
 * child of the base directory is checked for the given subfolder, and every file matching
 * TTALog.txt* under it is collected. The files are then tried newest first until the parser finds
 * a POS line. Unreadable folders and files are skipped, and null means no file yielded POS
 * information.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Serialization;
using Mivolin.Integ.Domain;
using Mivolin.Terminal.Adapter.Updater.Tasks;

namespace Mivolin.Terminal.Adapter.Updater.Utilities
{
    public class TtaLogScanner : ITtaLogScanner
    {
        private TtaLogPosInfoParser _parser;
        private log4net.ILog _logger;

        public TtaLogScanner(log4net.ILog _logger)
        {
            this._parser = new TtaLogPosInfoParser();
            this._logger = _logger;
        }

        public POSInformation ScrapeMostRecentPosInformation()
        {
						return ScrapeMostRecentPosInformation(GetUserDirectory(), "Mivolin Terminal Adapter");
        }

				public POSInformation ScrapeMostRecentPosInformation(string baseUserDirectory, string subFolder)
				{
					_logger.Info("Scanning user directories under " + baseUserDirectory + " for POS information.");
					var dirInfo = new DirectoryInfo(baseUserDirectory);
					var logFiles = new List<FileInfo>();
					foreach (var directory in dirInfo.GetDirectories())
					{
						var loggingDir = new DirectoryInfo(Path.Combine(directory.FullName, subFolder));
						if (loggingDir.Exists)
						{
							try
							{
								// The wildcard also picks up rotated logs such as TTALog.txt.1, in
								// any nested folder.
								logFiles.AddRange(loggingDir.GetFiles("TTALog.txt*", SearchOption.AllDirectories));
							}
							catch (Exception)
							{
								/* if we can't access log files, that's fine.  ignore and continue */
							}
						}
					}

					// Sorts by last write time, newest first, so the newest file is parsed first.
					logFiles.Sort((FileInfo a, FileInfo b) => b.LastWriteTime.CompareTo(a.LastWriteTime));
					foreach (var logFile in logFiles)
					{
						try
						{
							var posInfo = _parser.ParseTTALog(logFile.FullName);
							if (posInfo != null)
							{
								return posInfo;
							}
						}
						catch (Exception e)
						{
							_logger.Info("Error reading " + logFile.FullName + ". Message was " + e.Message);
							// Keep trucking
						}

					}

					_logger.Info("Could not find any log files to scan for POS information");
					return null;
				}

				/// <summary>
				/// Returns the parent directory of PUBLIC, or of USERPROFILE when PUBLIC is unset,
				/// so the scan covers that parent's child folders. Returns null when neither
				/// variable is set.
				/// </summary>
				private string GetUserDirectory()
				{
					var variables = new[] {"PUBLIC", "USERPROFILE"};
					
					foreach (var variableName in variables)
					{
						var propertyValue = Environment.GetEnvironmentVariable(variableName);
						if (propertyValue != null)
						{
							var dirInfo = Directory.GetParent(propertyValue);
							return dirInfo.FullName;
						}
					}

					return null;
				}
    }
}
