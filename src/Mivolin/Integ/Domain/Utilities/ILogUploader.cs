/*
 * Declares one method taking a log folder and returning a string.
 */
namespace Mivolin.Integ.Domain.Utilities
{
    public interface ILogUploader
    {
        string UploadUpdaterLogs(string logFileFolder);
    }
}
