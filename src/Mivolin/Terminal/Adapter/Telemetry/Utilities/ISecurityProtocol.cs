/*
 * Wraps a SecurityProtocolType flag set with a test for whether it contains a given protocol.
 */
using System.Net;

namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public interface ISecurityProtocol
    {
        SecurityProtocolType Types { get; set; }

        bool Contains(SecurityProtocolType target);
    }
}
