/*
 * Quartz job that chooses the fossicker job's schedule on each run. While the telemetry.xml
 * PosAssemblies list is empty, it adds a two-hourly job once; when the list has entries, it
 * removes that job's trigger if present and schedules a 237-hour job that repeats without end.
 * Existing jobs are found only by name in the default group.
 */
using System;
using log4net;
using Quartz;
using Quartz.Impl;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Terminal.Adapter.UpdateService.Utilities;

namespace Mivolin.Terminal.Adapter.UpdateService
{
	public class FossickerSchedulerJob : IJob
	{
		private ILog _logger = NullLogger.Instance;
        private readonly XmlConfigProvider fossickerXmlProvider = new XmlConfigProvider("telemetry.xml",true);
        private IScheduler _scheduler;
        string TTA_FOSSICKER_HOURLY_JOB = "TTA Fossicker Hourly JOB";
        string TTA_FOSSICKER_DAILY_JOB = "TTA Fossicker Daily JOB";


        public FossickerSchedulerJob()
		{
			try
			{
				ISchedulerFactory fossickerScheduler = new StdSchedulerFactory();
				// StdSchedulerFactory keeps schedulers in a process-wide repository by name, so
				// with the same configuration this returns the scheduler Service already built
				// rather than a separate one.
				_scheduler = fossickerScheduler.GetScheduler();
			}
			catch (Exception e)
			{
				Logger.Info(e.Message);
			}
		}
        

		public ILog Logger
		{
			get
			{
				if (_logger.GetType() == typeof (NullLogger))
					_logger = new UpdateLogProvider().Logger;
				return _logger;
			}
		}

		public void Execute(JobExecutionContext context)
		{
		    try
		    {
                if (fossickerXmlProvider.PosAssemblies.Count == 0)
		        {
                    var existingJob = _scheduler.GetJobDetail(TTA_FOSSICKER_HOURLY_JOB, SchedulerConstants.DefaultGroup);
                    if (existingJob == null)
                    {
                        // A two-hour interval with 11 repeats gives 12 firings, the last one 22
                        // hours after the first.
                        ScheduleFossicker(fossickerJobIntervalHours: 2, repeatCount: 11, jobName: TTA_FOSSICKER_HOURLY_JOB);
                    }
                }
		        else
		        {

                    //cancel hourly job, if any
                    if (_scheduler.GetJobDetail(TTA_FOSSICKER_HOURLY_JOB, SchedulerConstants.DefaultGroup) != null)
                    {
                        // The trigger name must match the identity ScheduleFossicker gives, which
                        // is the job name plus " Trigger".
                        _scheduler.UnscheduleJob(TTA_FOSSICKER_HOURLY_JOB + " Trigger", SchedulerConstants.DefaultGroup);
                    }

                    // This runs on every execution where PosAssemblies has entries; if the job
                    // name already exists, ScheduleJob throws and the catch inside
                    // ScheduleFossicker logs it.
                    ScheduleFossicker(fossickerJobIntervalHours: 237, repeatCount: -1, jobName: TTA_FOSSICKER_DAILY_JOB);
                }
		    }
		    catch (Exception e)
		    {
		        Logger.InfoFormat("Exception occured while sceduling fossiker job {0}",e.Message);
		    }            
		}

	    private void ScheduleFossicker(int fossickerJobIntervalHours, int repeatCount, string jobName)
		{
			try
			{
				Logger.InfoFormat("Service: Scheduling fossicker telemetry job to run every {0} hours!", fossickerJobIntervalHours);
				var fossickerJobDetail = new JobDetail(jobName, SchedulerConstants.DefaultGroup, typeof (FossickerJob));
				Trigger fossickerHourTrigger = TriggerUtils.MakeHourlyTrigger(fossickerJobIntervalHours, repeatCount);
				TriggerUtils.SetTriggerIdentity(fossickerHourTrigger, jobName + " Trigger");
				_scheduler.ScheduleJob(fossickerJobDetail, fossickerHourTrigger);
				Logger.InfoFormat("Service: finished scheduling fossicker");
			}
			catch (Exception e)
			{
				Logger.Info(e.Message);
			}
		}
	}
}
