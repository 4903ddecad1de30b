/*
 * Runs the updater end to end through UpdaterStart.Main, with the StandIn class recording each
 * request and its answers set per test by Release, Fail and Withhold, and checks the exit code,
 * the registry and the recorded requests and msiexec runs. Each test starts from a fresh StandIn,
 * a config with two key entries, the older production server URL and an unparsable last run time.
 * Dispose resets the process-wide exit code and turns update management off. The other classes
 * test the task runner, the program and process starters, the rules for selecting a MID and TID,
 * and the four-part version check on their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Mivolin.Common.Settings;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Install.Framework.Tasks;
using Mivolin.Terminal.Adapter.Updater;
using Mivolin.Terminal.Adapter.Updater.Tasks;
using Mivolin.Terminal.Adapter.Updater.Utilities;
using Xunit;

namespace Mivolin.Tests
{
    public class UpdaterRunTests : IDisposable
    {
        private readonly RegistryEditor _registry = new RegistryEditor();
        private readonly string _downloads;
        /// <summary>
        /// Field initializers run before the constructor body, so this count is taken before
        /// StandIn.Reset, and NewMsiexecRuns keeps only the runs recorded after it.
        /// </summary>
        private readonly int _msiexecRunsBefore = StandIn.MsiexecRuns().Length;
        private readonly string _failureEndpoint;

        public UpdaterRunTests()
        {
            StandIn.Reset();
            IoC.Initialise(null);
            // The two entries' keys are sent joined by a comma in the X-Mivolin-Keys header, as
            // the update management test shows.
            TestEnvironment.WriteConfig("MachineBased", "M100", "T1", "K-alice", new[]
            {
                new[] { "alice", "M100,T1", "K-alice" },
                new[] { "bob", "M100,T2", "K-bob" }
            });
            // Starting from the older production URL lets the first test check that a run moves it
            // to the newer production constant.
            _registry.SetRegistryValue(RegistryKeys.INTEGRATION_SERVER_URL, IntegrationServers.PRE_AUGUST2018_PRODUCTION);
            // "never" won't parse as a time, so a successful run is seen by the value changing.
            _registry.SetRegistryValue(RegistryKeys.UPDATE_LAST_RUN_TIME, "never");
            // The download folder is read so a test can check that no .msi file is left in it.
            _downloads = _registry.GetRegistryValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_DOWNLOAD_LOCATION);
            // Saved so Dispose can restore it after a test blanks it.
            _failureEndpoint = _registry.GetRegistryValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_TELEMETRY_FAILED_URL);
        }

        public void Dispose()
        {
            _registry.SetRegistryValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_TELEMETRY_FAILED_URL, _failureEndpoint);
            _registry.SetRegistryValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_ENABLED, "False");
            // Main sets Environment.ExitCode for the whole process, so it is reset to keep one
            // test's failure from showing in the next.
            Environment.ExitCode = 0;
        }

        private string[] NewMsiexecRuns()
        {
            return StandIn.MsiexecRuns().Skip(_msiexecRunsBefore).ToArray();
        }

        [Fact]
        public void LegacyListMigratesTheServerUrlDownloadsAndInstallsANewerVersion()
        {
            UpdaterStart.Main(new[] { "/update" });

            Assert.Equal(0, Environment.ExitCode);
            Assert.Equal(IntegrationServers.POST_JAN2020_PRODUCTION, _registry.GetRegistryValue(RegistryKeys.INTEGRATION_SERVER_URL));
            // The legacy path downloads the 1.0.1 installer through the installer endpoint and
            // runs msiexec once.
            Assert.Equal("/MivolinTerminalAdapter/1.0.1/Installer(MivolinTerminalAdapter).msi",
                (string)StandIn.ReceivedBy("installer").Single()["path"]);
            Assert.StartsWith("0 ", NewMsiexecRuns().Single());
            // A successful run writes a new last run time over "never".
            Assert.NotEqual("never", _registry.GetRegistryValue(RegistryKeys.UPDATE_LAST_RUN_TIME));
        }

        [Fact]
        public void LegacyListStopsWhenTheServerHasNothingNewer()
        {
            // The server offers 1.0.0, and the run stops without fetching an installer or running
            // msiexec.
            StandIn.Release("1.0.0");

            UpdaterStart.Main(new[] { "/update" });

            Assert.Equal(0, Environment.ExitCode);
            Assert.Empty(StandIn.ReceivedBy("installer"));
            Assert.Empty(NewMsiexecRuns());
        }

        [Fact]
        public void AFailedUpdateRunExitsWithOneAndUploadsTheUpdaterLogs()
        {
            // A failing version endpoint ends the run with exit code 1, and the uploaded log
            // file's name begins with 0, the MID and the TID from the config.
            StandIn.Fail("version");

            UpdaterStart.Main(new[] { "/update" });

            Assert.Equal(1, Environment.ExitCode);
            Assert.StartsWith("0-M100-T1-", (string)StandIn.ReceivedBy("logupload").Single()["file"]);
        }

        [Fact]
        public void UpdateManagementReportsDownloadsInstallsAndRemovesTheRelease()
        {
            // With update management on, the run reports telemetry, fetches the release and
            // deployment info, and installs from an InProgress_ copy of the .msi, leaving no .msi
            // in the download folder and never calling the legacy installer endpoint.
            _registry.SetRegistryValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_ENABLED, "True");

            UpdaterStart.Main(new[] { "/update" });

            Assert.Equal(0, Environment.ExitCode);
            Assert.Equal("tta-test-1", (string)StandIn.ReceivedBy("umtelemetry").Single()["form"]["ttaId"]);
            var deployment = StandIn.ReceivedBy("deploymentinfo").Single();
            Assert.Equal("TTA-1.0.1", (string)deployment["form"]["releaseName"]);
            Assert.Equal("0", (string)deployment["form"]["installerExitCode"]);
            Assert.Equal("K-alice,K-bob", (string)deployment["headers"]["X-Mivolin-Keys"]);
            Assert.Contains("InProgress_Installer(MivolinTerminalAdapter).msi", NewMsiexecRuns().Single());
            Assert.Empty(Directory.GetFiles(_downloads, "*.msi"));
            Assert.Empty(StandIn.ReceivedBy("installer"));
        }

        [Fact]
        public void UpdateManagementWithNoReleaseStopsAtThePendingUpdateCheck()
        {
            _registry.SetRegistryValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_ENABLED, "True");
            // Withholding this id makes the release endpoint answer 404, and the run stops there
            // with exit code 0 and no install.
            StandIn.Withhold("tta-test-1");

            UpdaterStart.Main(new[] { "/update" });

            Assert.Equal(0, Environment.ExitCode);
            Assert.Equal(404, (int)StandIn.ReceivedBy("release").Single()["status"]);
            Assert.Empty(NewMsiexecRuns());
            Assert.Empty(StandIn.ReceivedBy("deploymentinfo"));
        }

        [Fact]
        public void AFailingUpdateManagementListFallsBackToTheLegacyList()
        {
            _registry.SetRegistryValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_ENABLED, "True");
            // Deployment info is tried once; after it fails the legacy list installs, and two
            // msiexec runs are recorded in all.
            StandIn.Fail("deploymentinfo");

            UpdaterStart.Main(new[] { "/update" });

            Assert.Equal(0, Environment.ExitCode);
            Assert.Single(StandIn.ReceivedBy("deploymentinfo"));
            Assert.Single(StandIn.ReceivedBy("installer"));
            Assert.Equal(2, NewMsiexecRuns().Length);
        }

        [Fact]
        public void AFailedTelemetryReportWithNoFailureEndpointFallsBackToTheLegacyList()
        {
            _registry.SetRegistryValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_ENABLED, "True");
            // With no failure endpoint set, a failed telemetry report skips the release request
            // and goes to the legacy list.
            _registry.SetRegistryValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_TELEMETRY_FAILED_URL, "");
            StandIn.Fail("umtelemetry");

            UpdaterStart.Main(new[] { "/update" });

            Assert.Equal(0, Environment.ExitCode);
            Assert.Empty(StandIn.ReceivedBy("release"));
            Assert.Single(StandIn.ReceivedBy("installer"));
        }
    }

    public class TaskFrameworkTests : IDisposable
    {
        public void Dispose()
        {
            Environment.ExitCode = 0;
        }

        /// <summary>
        /// Records whether it ran and what it saw under "shared", writes its own key and value for
        /// later tasks, and throws from CleanUp to show that the runner doesn't let that escape
        /// RunTasks.
        /// </summary>
        private class FakeTask : Task
        {
            private readonly TaskResultType _result;
            public bool Ran, CleanedUp;

            public FakeTask(TaskResultType result, string key = null, string value = null)
            {
                _result = result;
                Key = key;
                Value = value;
            }

            public string Key { get; }
            public string Value { get; }
            public string Seen { get; private set; }

            public override TaskResult Execute()
            {
                Ran = true;
                // TryGetValue leaves seen null when no earlier task has written "shared".
                Values.TryGetValue("shared", out var seen);
                Seen = seen;
                if (Key != null) Values[Key] = Value;
                // Results other than success carry a message, since constructing a Stop or Error
                // result without one throws.
                return _result == TaskResultType.Success ? Success() : new TaskResult(_result, "message");
            }

            public override void CleanUp()
            {
                CleanedUp = true;
                throw new InvalidOperationException("cleanup failures are swallowed");
            }
        }

        [Fact]
        public void ValuesFlowOnAndWarningsRunOn()
        {
            var first = new FakeTask(TaskResultType.Success, "shared", "from first");
            var second = new FakeTask(TaskResultType.Warning);
            var third = new FakeTask(TaskResultType.Success);
            var runner = new TaskRunner(false, "test");

            runner.RunTasks(new List<ITask> { first, second, third });

            // A value written by the first task reaches the second, a warning doesn't stop the
            // run, and the runner keeps the value afterwards.
            Assert.Equal("from first", second.Seen);
            Assert.True(third.Ran);
            Assert.Equal("from first", runner.Values["shared"]);
            Assert.Equal(0, Environment.ExitCode);
            // On a duplicate key MergeValues keeps the second dictionary's value.
            Assert.Equal("b", TaskRunner.MergeValues(new Dictionary<string, string> { { "k", "a" } }, new Dictionary<string, string> { { "k", "b" } })["k"]);
        }

        [Theory]
        [InlineData(TaskResultType.Stop, 0)]
        [InlineData(TaskResultType.Error, 1)]
        public void StopAndErrorEndTheRunAfterCleanUp(TaskResultType result, int exitCode)
        {
            var ending = new FakeTask(result);
            var after = new FakeTask(TaskResultType.Success);

            new TaskRunner(false, "test").RunTasks(new List<ITask> { ending, after });

            Assert.True(ending.CleanedUp);
            Assert.False(after.Ran);
            // Stop ends the run with exit code 0 and Error with 1; both run CleanUp and skip the
            // tasks after them.
            Assert.Equal(exitCode, Environment.ExitCode);
            Assert.Throws<TaskResultException>(() => new TaskResult(result));
        }

        [Fact]
        public void BackupTasksRunOnlyAfterAnError()
        {
            var backup = new FakeTask(TaskResultType.Success);
            // A Stop in the main list doesn't count as a failure, so the backup list isn't run.
            new BackupTaskRunner(NullLogger.Instance, false, "test").RunTasks(
                new List<ITask> { new FakeTask(TaskResultType.Stop) }, new List<ITask> { backup });
            Assert.False(backup.Ran);

            new BackupTaskRunner(NullLogger.Instance, false, "test").RunTasks(
                new List<ITask> { new FakeTask(TaskResultType.Error) }, new List<ITask> { backup });
            Assert.True(backup.Ran);
            // An Error hands over to the backup tasks, and their success leaves the exit code at
            // 0.
            Assert.Equal(0, Environment.ExitCode);
        }

        private class ExitCodeStarter : IProcessStarter
        {
            private readonly int _exitCode;
            public ExitCodeStarter(int exitCode) { _exitCode = exitCode; }
            public int StartProcess(string filePath) { throw new NotSupportedException(); }
            public int StartProcessWait(string filePath, string arguments) { return _exitCode; }
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(3010, false)]
        [InlineData(100, false)]
        [InlineData(1619, true)]
        public void RunProgramTaskAcceptsTheInstallerSuccessCodes(int exitCode, bool failed)
        {
            var task = new RunProgramTask(new ExitCodeStarter(exitCode)) { FileToRun = "msiexec.exe" };

            // 0, 3010 and 100 count as success and 1619 as failure; in each case the code is
            // stored as text under InstallerExitCode.
            Assert.Equal(failed, task.Execute().Failed);
            Assert.Equal(exitCode.ToString(), task.Values["InstallerExitCode"]);
        }

        [Fact]
        public void ProcessStarterFindsTheFileBeforeItsArguments()
        {
            var folder = TestEnvironment.TempFolder();
            // The space in the file name checks that the starter quotes the path or splits it
            // correctly.
            var script = Path.Combine(folder, "my updater.sh");
            // The script writes its first argument to an args file beside itself and exits with 3,
            // so the exit code and the arguments can both be checked.
            File.WriteAllText(script, "#!/bin/sh\necho \"$1\" > \"$(dirname \"$0\")/args\"\nexit 3\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();

            Assert.Equal(3, new ProcessStarter().StartProcessWait(script, "/wait"));
            // StartProcess gets path and arguments as one string and must find the existing file
            // before taking the rest as arguments; it returns the process id.
            var pid = new ProcessStarter().StartProcess(script + " /update");
            System.Diagnostics.Process.GetProcessById(pid).WaitForExit();

            Assert.Equal("/update", File.ReadAllText(Path.Combine(folder, "args")).Trim());
        }
    }

    public class SelectiveUpdateTests
    {
        private static IList<PosDetail> List(params string[] midTids)
        {
            // Each entry is split at '/' into MID and TID, so an entry without a '/' throws.
            return midTids.Select(m => new PosDetail(m.Split('/')[0], m.Split('/')[1])).ToList();
        }

        [Fact]
        public void StarredIncludeTakesEveryoneButTheExcluded()
        {
            var update = new SelectiveUpdate();
            var include = List("*/*", "M2/T9");
            var exclude = List("M1/T1", "M2/*");

            // Empty include and exclude lists select every MID and TID.
            Assert.True(update.UpdateSelected("", "", List(), List()));
            Assert.True(update.UpdateSelected("M3", "T1", include, exclude));
            Assert.False(update.UpdateSelected("M1", "T1", include, exclude));
            Assert.True(update.UpdateSelected("M1", "T2", include, exclude));
            Assert.False(update.UpdateSelected("M2", "T1", include, exclude));
            Assert.True(update.UpdateSelected("M2", "T9", include, exclude));
        }

        [Fact]
        public void StarredExcludeTakesOnlyTheIncludedAndNoStarTakesNoOne()
        {
            var update = new SelectiveUpdate();

            Assert.True(update.UpdateSelected("M1", "T1", List("M1/T1"), List("*/*")));
            Assert.False(update.UpdateSelected("M1", "T2", List("M1/T1"), List("*/*")));
            // With no star in either list, even a listed MID and TID is not selected.
            Assert.False(update.UpdateSelected("M1", "T1", List("M1/T1"), List("M2/T2")));

            var doc = new XmlDocument();
            doc.LoadXml("<update><include mid='*' tid='*' /><exclude mid='M1' tid='T1' /></update>");
            // The XPath picks the nodes, and their mid and tid attributes fill each PosDetail.
            Assert.Equal("M1", update.ConvertXMLToPosDetailList(doc, "//exclude").Single().Mid);
        }
    }

    public class ConfirmUpdateNeededTaskTests
    {
        private class FixedVersion : Mivolin.Common.Network.ITextDownloader
        {
            private readonly string _version;
            public FixedVersion(string version) { _version = version; }
            /// <summary>
            /// Returns the same version text whatever URL and headers it is given.
            /// </summary>
            public string DownloadText(string url, System.Collections.Specialized.NameValueCollection extraHeaders) { return _version; }
        }

        private class NoTelemetry : IUpdaterTelemetry
        {
            public System.Collections.Specialized.NameValueCollection GetTelemetryDataAsHttpHeaders() { return null; }
            public System.Collections.Specialized.NameValueCollection GetTelemetryDataAsPostData() { return null; }
        }

        [Theory]
        [InlineData("1.0.0.1", "Updater.exe", TaskResultType.Success)]
        [InlineData("1.0.0.0", "Updater.exe", TaskResultType.Stop)]
        public void FourPartVersionsAreCheckedAgainstTheUpdater(string serverVersion, string checkedFile, TaskResultType result)
        {
            var task = new ConfirmUpdateNeededTask(new RegistryEditor(), new FixedVersion(serverVersion), new NoTelemetry());

            Assert.Equal(result, task.Execute().Result);
            Assert.Equal(checkedFile, task.Values["VersionCheckFile"]);
        }
    }
}
