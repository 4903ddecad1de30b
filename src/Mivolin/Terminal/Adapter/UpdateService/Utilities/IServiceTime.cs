namespace Mivolin.Terminal.Adapter.UpdateService.Utilities
{
    /// <summary>
    /// When the daily update runs, from the registry, and whether the update is overdue.
    /// </summary>
    public interface IServiceTime
    {
        int Hour();
        int Minute();
        string HourString();
        string MinuteString();
        bool IsMoreThan24HoursSinceLastRun { get; }
    }
}
