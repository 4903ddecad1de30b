// Stand-in for the part of the Quartz.NET 1.0 API that the update service calls; only Quartz 3
// and later, whose API is another, are served. It schedules for real: one timer thread fires each
// trigger when due, making a new instance of the job's type for each firing. Triggers repeat at a
// fixed interval from their start time (daily triggers at a local hour and minute), a given number
// of times or forever.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Quartz
{
    public interface IJob
    {
        void Execute(JobExecutionContext context);
    }

    public class JobExecutionContext
    {
    }

    public static class SchedulerConstants
    {
        public const string DefaultGroup = "DEFAULT";
    }

    public class JobDetail
    {
        public JobDetail(string name, string group, Type jobType)
        {
            Name = name;
            Group = group;
            JobType = jobType;
        }

        public string Name { get; }
        public string Group { get; }
        public Type JobType { get; }
    }

    public class Trigger
    {
        internal Trigger(DateTime startTimeUtc, TimeSpan repeatInterval, int repeatCount)
        {
            StartTimeUtc = startTimeUtc;
            RepeatInterval = repeatInterval;
            RepeatCount = repeatCount;
        }

        public string Name { get; set; }
        public string Group { get; set; } = SchedulerConstants.DefaultGroup;
        public DateTime StartTimeUtc { get; set; }
        public TimeSpan RepeatInterval { get; }

        /// <summary>
        /// Firings after the first; -1 repeats forever.
        /// </summary>
        public int RepeatCount { get; }

        public int TimesTriggered { get; internal set; }

        /// <summary>
        /// Null once every firing is done.
        /// </summary>
        public DateTime? NextFireTimeUtc
        {
            get
            {
                if (RepeatCount >= 0 && TimesTriggered > RepeatCount) return null;
                return StartTimeUtc + TimeSpan.FromTicks(RepeatInterval.Ticks * TimesTriggered);
            }
        }
    }

    public static class TriggerUtils
    {
        /// <summary>
        /// Fires every day at hour:minute local time.
        /// </summary>
        public static Trigger MakeDailyTrigger(string triggerName, int hour, int minute)
        {
            var first = DateTime.Today.AddHours(hour).AddMinutes(minute);
            if (first <= DateTime.Now) first = first.AddDays(1);
            return new Trigger(first.ToUniversalTime(), TimeSpan.FromDays(1), -1) { Name = triggerName };
        }

        /// <summary>
        /// Fires now and then every intervalInHours, forever.
        /// </summary>
        public static Trigger MakeHourlyTrigger(int intervalInHours)
        {
            return MakeHourlyTrigger(intervalInHours, -1);
        }

        public static Trigger MakeHourlyTrigger(int intervalInHours, int repeatCount)
        {
            return new Trigger(DateTime.UtcNow, TimeSpan.FromHours(intervalInHours), repeatCount);
        }

        public static void SetTriggerIdentity(Trigger trigger, string name)
        {
            trigger.Name = name;
        }
    }

    public interface ISchedulerFactory
    {
        IScheduler GetScheduler();
    }

    public interface IScheduler
    {
        void ScheduleJob(JobDetail jobDetail, Trigger trigger);
        JobDetail GetJobDetail(string jobName, string groupName);

        /// <summary>
        /// Removes the trigger, and its job with it.
        /// </summary>
        bool UnscheduleJob(string triggerName, string groupName);

        void StartDelayed(TimeSpan delay);
        void Shutdown(bool waitForJobsToComplete);
    }

    public class SchedulerException : Exception
    {
        public SchedulerException(string message) : base(message)
        {
        }
    }
}

namespace Quartz.Impl
{
    public class StdSchedulerFactory : ISchedulerFactory
    {
        private static readonly object Lock = new object();
        private static StdScheduler _default;

        /// <summary>
        /// One default scheduler per process, as Quartz's does, so a job that asks for a
        /// scheduler reaches the one the service started. A shut-down scheduler is replaced.
        /// </summary>
        public IScheduler GetScheduler()
        {
            lock (Lock)
            {
                if (_default == null || _default.IsShutdown)
                    _default = new StdScheduler();
                return _default;
            }
        }
    }

    public class StdScheduler : IScheduler
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, JobDetail> _jobs = new Dictionary<string, JobDetail>();
        private readonly List<KeyValuePair<Trigger, JobDetail>> _triggers = new List<KeyValuePair<Trigger, JobDetail>>();
        private readonly List<Thread> _running = new List<Thread>();
        private Timer _timer;

        public bool IsShutdown { get; private set; }

        public void ScheduleJob(JobDetail jobDetail, Trigger trigger)
        {
            lock (_lock)
            {
                if (_jobs.ContainsKey(Key(jobDetail.Name, jobDetail.Group)))
                    throw new SchedulerException("Job '" + jobDetail.Name + "' already exists.");
                _jobs.Add(Key(jobDetail.Name, jobDetail.Group), jobDetail);
                _triggers.Add(new KeyValuePair<Trigger, JobDetail>(trigger, jobDetail));
            }
        }

        public JobDetail GetJobDetail(string jobName, string groupName)
        {
            lock (_lock)
            {
                JobDetail jobDetail;
                return _jobs.TryGetValue(Key(jobName, groupName), out jobDetail) ? jobDetail : null;
            }
        }

        public bool UnscheduleJob(string triggerName, string groupName)
        {
            lock (_lock)
            {
                var index = _triggers.FindIndex(t => t.Key.Name == triggerName && t.Key.Group == groupName);
                if (index < 0) return false;
                var jobDetail = _triggers[index].Value;
                _triggers.RemoveAt(index);
                _jobs.Remove(Key(jobDetail.Name, jobDetail.Group));
                return true;
            }
        }

        /// <summary>
        /// Triggers and jobs, for a look at what is scheduled.
        /// </summary>
        public IList<KeyValuePair<Trigger, JobDetail>> ScheduledJobs
        {
            get { lock (_lock) return _triggers.ToList(); }
        }

        public void StartDelayed(TimeSpan delay)
        {
            lock (_lock)
            {
                if (IsShutdown) throw new SchedulerException("The scheduler has been shut down.");
                if (_timer == null)
                    _timer = new Timer(_ => FireDueTriggers(), null, delay, TimeSpan.FromSeconds(1));
            }
        }

        public void Shutdown(bool waitForJobsToComplete)
        {
            Thread[] running;
            lock (_lock)
            {
                IsShutdown = true;
                if (_timer != null) _timer.Dispose();
                running = _running.ToArray();
            }
            if (waitForJobsToComplete)
                foreach (var thread in running) thread.Join();
        }

        private void FireDueTriggers()
        {
            lock (_lock)
            {
                if (IsShutdown) return;
                _running.RemoveAll(thread => !thread.IsAlive);
                foreach (var entry in _triggers.ToList())
                {
                    var next = entry.Key.NextFireTimeUtc;
                    if (next == null)
                    {
                        _triggers.Remove(entry);
                        _jobs.Remove(Key(entry.Value.Name, entry.Value.Group));
                    }
                    else if (next <= DateTime.UtcNow)
                    {
                        entry.Key.TimesTriggered++;
                        var jobType = entry.Value.JobType;
                        var thread = new Thread(() => Run(jobType))
                        {
                            IsBackground = true,
                            Name = "Quartz job " + entry.Value.Name
                        };
                        _running.Add(thread);
                        thread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// A job's exception ends that firing only, as in Quartz.
        /// </summary>
        private static void Run(Type jobType)
        {
            try
            {
                ((IJob)Activator.CreateInstance(jobType)).Execute(new JobExecutionContext());
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Quartz: job " + jobType.Name + " threw: " + e);
            }
        }

        private static string Key(string name, string group)
        {
            return group + "." + name;
        }
    }
}
