using System.ComponentModel;

namespace Mivolin.Integ.Domain.Utilities
{
    public interface ILogUploader
    {
        /// <summary>
        /// A BackgroundWorker DoWork handler; the outcome message goes to e.Result.
        /// </summary>
        void UploadLogs(object sender, DoWorkEventArgs e);

        string UploadUpdaterLogs(string logFileFolder);
    }
}
