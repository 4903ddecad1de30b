/*
 * The four kinds of outcome a task can report.
 */
namespace Mivolin.Terminal.Adapter.Install.Framework
{
    public enum TaskResultType
    {
        Success,
        Error,
        Warning,
        Stop
    }
}
