/*
 * Tests the update service's scheduling and the rules it reads from the registry, putting a small
 * shell script where the updater would be and watching for the file that script writes. The
 * UpdateServiceTests constructor saves the registry's updater path and points it at the script,
 * and Dispose puts the saved path back. Ran polls for the script's output, so a test that expects
 * no run waits about five seconds before it gets null. ServiceRulesTests checks how ServiceTime
 * parses and repairs registry values, and what the update and telemetry jobs hand to their process
 * starter.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Mivolin.Common.Settings;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.UpdateService;
using Mivolin.Terminal.Adapter.UpdateService.Utilities;
using Quartz;
using Quartz.Impl;
using Xunit;

namespace Mivolin.Tests
{
    public class UpdateServiceTests : IDisposable
    {
        private readonly RegistryEditor _registry = new RegistryEditor();
        /// <summary>
        /// Holds the registry's updater path from before the test so Dispose can restore it; a
        /// missing value comes back as null and is written back as an empty string.
        /// </summary>
        private readonly string _savedFileToRun;
        /// <summary>
        /// The script appends its arguments to this file, so its existence shows that the updater
        /// was started and its text shows the arguments.
        /// </summary>
        private readonly string _ranFile;

        public UpdateServiceTests()
        {
            _savedFileToRun = _registry.GetRegistryValue(RegistryKeys.UPDATE_FILE_TO_RUN);
            // A program that notes how it was started, in place of the updater.
            var folder = TestEnvironment.TempFolder();
            _ranFile = Path.Combine(folder, "ran");
            var script = Path.Combine(folder, "updater.sh");
            // "$@" echoes every argument, so a run started with /update leaves "/update" in the
            // file.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" >> \"" + _ranFile + "\"\n");
            // WaitForExit makes sure the execute bit is set before any test can start the script.
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            _registry.SetRegistryValue(RegistryKeys.UPDATE_FILE_TO_RUN, script);
        }

        public void Dispose()
        {
            _registry.SetRegistryValue(RegistryKeys.UPDATE_FILE_TO_RUN, _savedFileToRun ?? "");
        }

        private static StdScheduler DefaultScheduler()
        {
            // Each call asks the factory for its default scheduler; after a shutdown the factory
            // returns a new instance, which the first test checks.
            return (StdScheduler)new StdSchedulerFactory().GetScheduler();
        }

        private string Ran()
        {
            // The updater is started as a separate process, so this polls up to 50 times at 100
            // ms, about 5 seconds, before giving up and returning null.
            for (var i = 0; i < 50 && !File.Exists(_ranFile); i++) Thread.Sleep(100);
            return File.Exists(_ranFile) ? File.ReadAllText(_ranFile).Trim() : null;
        }

        [Fact]
        public void StartRunsAMissedUpdateAndSchedulesTheJobsStopShutsDown()
        {
            // A last run two days ago makes the update overdue, and the hour and minute set the
            // daily fire time to 03:30 local.
            _registry.SetRegistryValue(RegistryKeys.UPDATE_LAST_RUN_TIME, DateTime.Now.AddDays(-2).ToString());
            _registry.SetRegistryValue(RegistryKeys.SERVICE_TIME_HOUR, "3");
            _registry.SetRegistryValue(RegistryKeys.SERVICE_TIME_MINUTE, "30");
            var now = DateTime.UtcNow;

            // As UpdateService.OnStart starts it.
            var service = new Service(new UpdateLogProvider());
            // Passing now in lets the test measure the telemetry job's start delay against the
            // same instant.
            service.Start(string.Empty, now);

            Assert.Equal("/update", Ran());
            var scheduler = DefaultScheduler();
            // Maps each job's name to its trigger, so the trigger timings can be read by job name.
            var jobs = scheduler.ScheduledJobs.ToDictionary(j => j.Value.Name, j => j.Key);
            Assert.Equal(new[] { "TTA Fossicker Scheduler", "TTA Telemetry", "Update TTA" }, jobs.Keys.OrderBy(k => k));
            // The registry hour and minute are local time, so the UTC fire time is converted
            // before comparing.
            var update = jobs["Update TTA"].NextFireTimeUtc.Value.ToLocalTime();
            Assert.Equal(new TimeSpan(3, 30, 0), update.TimeOfDay);
            Assert.Equal(TimeSpan.FromDays(1), jobs["Update TTA"].RepeatInterval);
            var telemetryDelay = jobs["TTA Telemetry"].StartTimeUtc - now;
            // Telemetry must start between one and six minutes after the given start time.
            Assert.InRange(telemetryDelay.TotalSeconds, 60, 360);
            Assert.Equal(TimeSpan.FromHours(24), jobs["TTA Telemetry"].RepeatInterval);
            Assert.Equal(typeof(FossickerSchedulerJob), scheduler.GetJobDetail("TTA Fossicker Scheduler", SchedulerConstants.DefaultGroup).JobType);

            // Stop must shut the scheduler down, and the factory must then hand out a different
            // scheduler.
            service.Stop();
            Assert.True(scheduler.IsShutdown);
            Assert.NotSame(scheduler, DefaultScheduler());
        }

        [Fact]
        public void NoUpdateOnStartOrARecentRunSkipsTheUpdate()
        {
            // The update is overdue here, so only the no_update_on_start argument keeps it from
            // running.
            _registry.SetRegistryValue(RegistryKeys.UPDATE_LAST_RUN_TIME, DateTime.Now.AddDays(-2).ToString());
            var service = new Service(new UpdateLogProvider());
            service.Start("no_update_on_start", DateTime.UtcNow);
            service.Stop();

            // A run one hour ago is not overdue, so an empty argument string also skips the
            // update.
            _registry.SetRegistryValue(RegistryKeys.UPDATE_LAST_RUN_TIME, DateTime.Now.AddHours(-1).ToString());
            service = new Service(new UpdateLogProvider());
            service.Start(string.Empty, DateTime.UtcNow);
            service.Stop();

            // Ran waits its full five seconds here and returns null because the script never ran.
            Assert.Null(Ran());
        }

        [Fact]
        public void FossickerRunsEveryTwoHoursTwelveTimesUntilPosAssembliesAreKnown()
        {
            var scheduler = DefaultScheduler();
            TestEnvironment.WriteConfig("MachineBased", "M100", "T1", "K1", new string[0][]);

            // Running the job twice still leaves exactly one hourly job, which the Single call
            // below requires.
            new FossickerSchedulerJob().Execute(null);
            new FossickerSchedulerJob().Execute(null);

            var hourly = scheduler.ScheduledJobs.Single(j => j.Value.Name == "TTA Fossicker Hourly JOB").Key;
            Assert.Equal(TimeSpan.FromHours(2), hourly.RepeatInterval);
            // A repeat count of 11 after the first firing gives twelve runs in all, two hours
            // apart.
            Assert.Equal(11, hourly.RepeatCount);
            Assert.Equal(typeof(FossickerJob), scheduler.GetJobDetail("TTA Fossicker Hourly JOB", SchedulerConstants.DefaultGroup).JobType);

            // Once the config names a POS assembly, the next run of the job swaps the hourly job
            // for a daily one.
            TestEnvironment.WriteConfig("MachineBased", "M100", "T1", "K1", new string[0][], "ExamplePOS.exe");
            new FossickerSchedulerJob().Execute(null);

            Assert.Null(scheduler.GetJobDetail("TTA Fossicker Hourly JOB", SchedulerConstants.DefaultGroup));
            var daily = scheduler.ScheduledJobs.Single(j => j.Value.Name == "TTA Fossicker Daily JOB").Key;
            Assert.Equal(TimeSpan.FromHours(237), daily.RepeatInterval);
            // -1 is Quartz's repeat-forever count, so the daily job has no end.
            Assert.Equal(-1, daily.RepeatCount);
            // Shuts the default scheduler down without waiting for jobs, so the next test gets a
            // new one.
            scheduler.Shutdown(false);
        }
    }

    public class ServiceRulesTests
    {
        private readonly RegistryEditor _registry = new RegistryEditor();

        [Fact]
        public void ServiceTimeDefaultsAndRewritesOutOfRangeValues()
        {
            // ServiceTime is made before the values are set, so it must read the registry on each
            // call.
            var time = new ServiceTime();

            _registry.SetRegistryValue(RegistryKeys.SERVICE_TIME_HOUR, "25");
            _registry.SetRegistryValue(RegistryKeys.SERVICE_TIME_MINUTE, "not a minute");
            // Hour 25 is out of range and the minute won't parse, so both fall back to 1 and 0 and
            // are written back to the registry.
            Assert.Equal("01:00", time.HourString() + ":" + time.MinuteString());
            Assert.Equal("1", _registry.GetRegistryValue(RegistryKeys.SERVICE_TIME_HOUR));
            Assert.Equal("0", _registry.GetRegistryValue(RegistryKeys.SERVICE_TIME_MINUTE));

            _registry.SetRegistryValue(RegistryKeys.SERVICE_TIME_HOUR, "23");
            _registry.SetRegistryValue(RegistryKeys.SERVICE_TIME_MINUTE, "60");
            // 23 is a valid hour and is kept, while minute 60 is out of range and becomes 0.
            Assert.Equal(23, time.Hour());
            Assert.Equal(0, time.Minute());
        }

        [Fact]
        public void UpdateIsOverdueAfterADayAndAFossickerRunAfterItsDuration()
        {
            var time = new ServiceTime();

            _registry.SetRegistryValue(RegistryKeys.UPDATE_LAST_RUN_TIME, DateTime.Now.AddHours(-25).ToString());
            Assert.True(time.IsMoreThan24HoursSinceLastRun);
            _registry.SetRegistryValue(RegistryKeys.UPDATE_LAST_RUN_TIME, DateTime.Now.AddHours(-23).ToString());
            Assert.False(time.IsMoreThan24HoursSinceLastRun);
            // A last run time that won't parse counts as not overdue, so no update is forced.
            _registry.SetRegistryValue(RegistryKeys.UPDATE_LAST_RUN_TIME, "never");
            Assert.False(time.IsMoreThan24HoursSinceLastRun);

            _registry.SetRegistryValue(RegistryKeys.FOSSICKER_LAST_RUN_TIME, DateTime.Now.AddHours(-3).ToString());
            // A fossicker run three hours ago is past a two-hour duration but not past a four-hour
            // one.
            Assert.True(time.IsMoreThanDurationSinceLastRun(TimeSpan.FromHours(2)));
            Assert.False(time.IsMoreThanDurationSinceLastRun(TimeSpan.FromHours(4)));
        }

        /// <summary>
        /// Records the path given to StartProcess and returns 1 as a process id; StartProcessWait
        /// throws, so a job that waited would fail the test.
        /// </summary>
        private class RecordingStarter : IProcessStarter
        {
            public string Started;
            public int StartProcess(string filePath) { Started = filePath; return 1; }
            public int StartProcessWait(string filePath, string arguments) { throw new NotSupportedException(); }
        }

        [Fact]
        public void JobsStartTheProgramsTheRegistryNames()
        {
            var updateStarter = new RecordingStarter();
            var telemetryStarter = new RecordingStarter();

            new UpdateJob { ProcessStarter = updateStarter }.Execute(null);
            new TelemetryJob { ProcessStarter = telemetryStarter }.Execute(null);

            // The update job passes the path and " /update" as one string, while telemetry passes
            // only the path.
            Assert.Equal(_registry.GetRegistryValue(RegistryKeys.UPDATE_FILE_TO_RUN) + " /update", updateStarter.Started);
            Assert.Equal(_registry.GetRegistryValue(RegistryKeys.TELEMETRY_FILE_TO_RUN), telemetryStarter.Started);
        }
    }
}
