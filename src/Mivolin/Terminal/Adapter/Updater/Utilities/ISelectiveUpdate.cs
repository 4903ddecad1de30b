/*
 * An empty interface that declares no members.
 */
namespace Mivolin.Terminal.Adapter.Updater.Utilities
{
    public interface ISelectiveUpdate
    {
    }
}
