/*
 * Checks the log uploader built with the same dependencies the production wiring gives it, while
 * the StandIn server records each upload request. The constructor clears what StandIn received and
 * any failure switches, so each test counts only its own requests. Each test writes a pairing
 * config first, because the uploaded file names carry the MID and TID. RunInBackgroundWorker
 * drives UploadLogs as a BackgroundWorker DoWork handler and returns the message it sets, while
 * UploadUpdaterLogs is called directly with a folder. Every test also checks that no zip is left
 * behind, whether the upload succeeds or fails.
 */
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Mivolin.Common.Network;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain.Utilities;
using Xunit;

namespace Mivolin.Tests
{
    public class LogUploadTests
    {
        /// <summary>
        /// The folder that holds the adapter log file; tests drop extra log files into it and then
        /// check it for leftover zips after uploading.
        /// </summary>
        private readonly string _logFolder = Path.GetDirectoryName(new LogProvider().LogFileLocation());

        public LogUploadTests()
        {
            StandIn.Reset();
        }

        /// <summary>
        /// The uploader as UpdateRunner builds it.
        /// </summary>
        private static LogUploader NewUploader()
        {
            return new LogUploader(new WebRequestHelper(new ConfigProviderImpl(), new RequestFactory()),
                new LogProvider(), new ConfigProviderImpl(), new FileZipper());
        }

        /// <summary>
        /// Blocks the test thread until the worker completes, then returns the e.Result that
        /// UploadLogs set; if nothing completes within 60 seconds it returns null, so the caller's
        /// Assert.Equal fails instead of hanging.
        /// </summary>
        private static string RunInBackgroundWorker(LogUploader uploader)
        {
            string result = null;
            using (var done = new ManualResetEvent(false))
            {
                var worker = new BackgroundWorker();
                worker.DoWork += uploader.UploadLogs;
                // The result is stored before Set, so the waiting thread reads it only after the
                // completion handler has run.
                worker.RunWorkerCompleted += (sender, e) => { result = (string)e.Result; done.Set(); };
                worker.RunWorkerAsync();
                done.WaitOne(60000);
            }
            return result;
        }

        [Fact]
        public void AdapterLogsAreZippedAndUploaded()
        {
            TestEnvironment.WriteConfig("MachineBased", "M100", "T1", "K-alice", new string[0][]);
            // A rotated log next to the current one, so the zip's entries show that both files are
            // collected.
            File.WriteAllText(Path.Combine(_logFolder, "TTALog.txt.1"), "an older log");

            Assert.Equal("Logs uploaded successfully", RunInBackgroundWorker(NewUploader()));

            var received = StandIn.ReceivedBy("logupload").Single();
            // The uploaded name starts with the MID and TID from the config written above.
            Assert.StartsWith("M100-T1-", (string)received["file"]);
            Assert.Equal(new[] { "TTALog.txt", "TTALog.txt.1" }, received["entries"].Select(e => (string)e).OrderBy(e => e));
            Assert.Empty(Directory.GetFiles(_logFolder, "*.zip"));
        }

        [Fact]
        public void UpdaterLogsAreNamedAfterThePairings()
        {
            var folder = TestEnvironment.TempFolder();
            File.WriteAllText(Path.Combine(folder, "TTAUpdateLog.txt"), "updater ran");

            // UserBased mode with two shared pairings, so the first expected name carries both
            // MID-TID pairs, in either order.
            TestEnvironment.WriteConfig("UserBased", "", "", "", new[] { new[] { "alice", "M100,T1", "K1" }, new[] { "bob", "M100,T2", "K2" } });
            Assert.Equal("Updater Logs uploaded successfully", NewUploader().UploadUpdaterLogs(folder));

            TestEnvironment.WriteConfig("MachineBased", "M100", "T1", "K1", new string[0][]);
            Assert.Equal("Updater Logs uploaded successfully", NewUploader().UploadUpdaterLogs(folder));

            var names = StandIn.ReceivedBy("logupload").Select(r => (string)r["file"]).ToArray();
            // Both names begin with "0-" and end in a timestamp; the second comes from the
            // MachineBased config and has only its one pairing.
            Assert.Matches(@"^0-M100-T(1|2)-M100-T(1|2)-\d\d-\d\d-\d{4}_\d\d-\d\d-\d\d\.zip$", names[0]);
            Assert.Matches(@"^0-M100-T1-\d\d-\d\d-\d{4}_\d\d-\d\d-\d\d\.zip$", names[1]);
            using (var zip = ZipFile.OpenRead(StandIn.UploadedFile(names[1])))
                Assert.Equal(new[] { "TTAUpdateLog.txt" }, zip.Entries.Select(e => e.Name));
            Assert.Empty(Directory.GetFiles(folder, "*.zip"));
        }

        [Fact]
        public void AFailingUploadSaysSoAndRemovesTheZip()
        {
            TestEnvironment.WriteConfig("MachineBased", "M100", "T1", "K1", new string[0][]);
            var folder = TestEnvironment.TempFolder();
            File.WriteAllText(Path.Combine(folder, "TTAUpdateLog.txt"), "updater ran");
            // From here every logupload request fails, so both the background upload and the
            // updater upload return their error message.
            StandIn.Fail("logupload");

            Assert.Equal("There was a problem uploading the logs. Please try again later.", RunInBackgroundWorker(NewUploader()));
            Assert.Equal("There was a problem uploading the Updater logs. Please try again later.", NewUploader().UploadUpdaterLogs(folder));

            // Each upload still reached the server once, and neither left a zip in its folder.
            Assert.Equal(2, StandIn.ReceivedBy("logupload").Length);
            Assert.Empty(Directory.GetFiles(_logFolder, "*.zip"));
            Assert.Empty(Directory.GetFiles(folder, "*.zip"));
        }
    }
}
