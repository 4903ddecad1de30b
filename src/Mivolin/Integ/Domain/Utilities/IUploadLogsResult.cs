/*
 * Declares an empty interface with no members to implement.
 */
namespace Mivolin.Integ.Domain.Utilities
{
    public interface IUploadLogsResult
    {
    }
}
