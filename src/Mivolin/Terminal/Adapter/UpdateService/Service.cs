/*
 * Hosts the update service's Quartz scheduler. Start can run a missed update straight away. It
 * then registers three jobs: the update at a daily time from IServiceTime, telemetry every 24
 * hours after a random start delay, and the fossicker scheduler job every 24 hours. Finally it
 * starts the scheduler after 10 seconds, and Stop shuts it down. The setters let callers
 * substitute the scheduler, time source, update job and random source, and must be used before
 * Start.
 */
using System;
using System.ServiceProcess;
using log4net;
using Quartz;
using Quartz.Impl;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.UpdateService.Utilities;

namespace Mivolin.Terminal.Adapter.UpdateService
{
	public class Service
	{
		private readonly IUpdateLogProvider _logProvider;
		private IScheduler _scheduler;
	    public int IntervalBetweenDownloadAndUpdateInMinutes { get; set; }

		private ILog _logger = NullLogger.Instance;
		private IServiceTime _serviceTime = new ServiceTime();
		private IJob _updateJob = new UpdateJob();

        private Random _random = new Random();

		public Service(IUpdateLogProvider logProvider)
		{
			_logProvider = logProvider;
			ISchedulerFactory schedulerFactory = new StdSchedulerFactory();
			_scheduler = schedulerFactory.GetScheduler();
		}

		private ILog Logger
		{
			get
			{
				if (_logger.GetType() == typeof (NullLogger))
				{
					_logger = _logProvider.Logger;
				}
				return _logger;
			}
		}

		public IScheduler Scheduler
		{
			set { _scheduler = value; }
		}

		public IServiceTime ServiceTime
		{
			set { _serviceTime = value; }
		}

		public IJob UpdateJob
		{
			set { _updateJob = value; }
		}

        public Random Random
        {
            set { _random = value; }
        }

	    public void Start(string arg, DateTime currentUtcTime)
		{
			Logger.InfoFormat("Service: Starting service, update time is at {0}:{1} each day, downloads every day as part of update.", _serviceTime.HourString(), _serviceTime.MinuteString());

            // Any other argument, including an empty one, allows the catch-up update, which runs
            // synchronously before any scheduling.
            if (arg != "no_update_on_start")
				RunUpdateIfHasntRunInLastDay();

			_logProvider.MakeLogFileReadableToAll();

			ScheduleUpdater();
            ScheduleTelemetry(currentUtcTime);
			ScheduleFossicker();
            _logProvider.MakeLogFileReadableToAll();

            // Firings that fall due within these 10 seconds wait until the scheduler starts.
            _scheduler.StartDelayed(TimeSpan.FromSeconds(10));
			Logger.InfoFormat("Service: UpdateService Scheduler started");
		}

		public void ScheduleUpdater()
		{
			// Example: with Hour() 1 and Minute() 0 the update trigger fires daily at 01:00.
			TimeSpan updateTime = new TimeSpan(_serviceTime.Hour(), _serviceTime.Minute(), 0);

			var jobDetail = new JobDetail("Update TTA", SchedulerConstants.DefaultGroup, typeof (UpdateJob));
			Trigger updateTrigger = TriggerUtils.MakeDailyTrigger("TTA Update Trigger", updateTime.Hours, updateTime.Minutes);
            _scheduler.ScheduleJob(jobDetail, updateTrigger);
		}

        public void ScheduleTelemetry(DateTime currentUtcTime)
        {
            int telemetryJobIntervalHours = 24;
            Logger.InfoFormat("Service: Scheduling telemetry job to run every {0} hours", telemetryJobIntervalHours);
            var jobDetail = new JobDetail("TTA Telemetry", SchedulerConstants.DefaultGroup, typeof(TelemetryJob));
            Trigger telemetryTrigger = TriggerUtils.MakeHourlyTrigger(telemetryJobIntervalHours);

            // Next's upper bound is exclusive, so the delay is 60 to 359 seconds. For example, a
            // start at 12:00:00 UTC with 125 gives a first telemetry run at 12:02:05 and one every
            // 24 hours after.
            int randomStartDelay = _random.Next(60, 360);
            telemetryTrigger.StartTimeUtc = currentUtcTime.AddSeconds(randomStartDelay);

            TriggerUtils.SetTriggerIdentity(telemetryTrigger, "TTA Telemetry Trigger");
            _scheduler.ScheduleJob(jobDetail, telemetryTrigger);
        }

        public void ScheduleFossicker()
		{
			try
			{
				var _fossickerSchedulerJob = new FossickerSchedulerJob();
                Logger.InfoFormat("Service: Scheduling fossicker Scheduler job to run every {0} hours!", 24);
				// fossicker job trigger can be run one in 24 hour
				var fossickerSchedulerJobDetail = new JobDetail("TTA Fossicker Scheduler",  SchedulerConstants.DefaultGroup, typeof (FossickerSchedulerJob));
				// This trigger runs FossickerSchedulerJob, which in turn adds or replaces the
				// FossickerJob schedule.
				Trigger fossickerSchedulerHourTrigger = TriggerUtils.MakeHourlyTrigger(24);
				TriggerUtils.SetTriggerIdentity(fossickerSchedulerHourTrigger, "TTA Fossicker Scheduler Trigger");
				_scheduler.ScheduleJob(fossickerSchedulerJobDetail, fossickerSchedulerHourTrigger);
                
            }
            catch (Exception e)
			{
				Logger.Info(e.Message);
                Console.WriteLine(e);
                Console.Write(e.StackTrace);
                // Rethrowing makes Start fail here, so StartDelayed is never reached.
                throw;
			}
		}

		private void RunUpdateIfHasntRunInLastDay()
		{
			if (_serviceTime.IsMoreThan24HoursSinceLastRun)
			{
				Logger.InfoFormat("Service: Update schedule was missed, running update now.");
				// The default UpdateJob ignores its context, so passing null is acceptable for it.
				_updateJob.Execute(null);
			}
		}

        public void Stop()
        {
            Logger.InfoFormat("Service: Stopping service.");
            // Passing true waits for running jobs to complete before returning.
            _scheduler.Shutdown(true);
            
            Logger.InfoFormat("Service: Service stopped.");
		}
	}
}
