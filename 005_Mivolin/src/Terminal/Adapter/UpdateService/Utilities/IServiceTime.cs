using System;

namespace Mivolin.Terminal.Adapter.UpdateService.Utilities
{
    /// <summary>
    /// When the daily update runs, from the registry, and whether runs are overdue.
    /// </summary>
    public interface IServiceTime
    {
        int Hour();
        int Minute();
        string HourString();
        string MinuteString();
        bool IsMoreThanDurationSinceLastRun(TimeSpan duration);
        bool IsMoreThan24HoursSinceLastRun { get; }
    }
}
