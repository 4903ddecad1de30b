/*
 * Declares the three event-handler delegate shapes a background worker uses: one to start work,
 * one to report progress and one on completion. Each takes the sender and a matching event-args
 * object.
 */
namespace Mivolin.Common.Utility.BackgroundWorker
{
    [CoverageEx]
    public delegate void DoWorkEventHandler(object sender, DoWorkEventArgs e);

    [CoverageEx]
    public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

    [CoverageEx]
    public delegate void RunWorkerCompletedEventHandler(
                object sender, RunWorkerCompletedEventArgs e);
}
