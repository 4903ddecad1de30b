/*
 * Declares an empty class that implements IUploadLogsResult.
 */
namespace Mivolin.Integ.Domain.Utilities
{
    public class UploadLogsResult : IUploadLogsResult
    {
    }
}
