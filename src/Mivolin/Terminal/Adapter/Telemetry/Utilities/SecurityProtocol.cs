/*
 * Wraps the process-wide ServicePointManager.SecurityProtocol setting so it can be read, set and
 * tested through ISecurityProtocol. A change made here affects every later connection in the
 * process.
 */
using System.Collections.Generic;
using System.Net;

namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public class SecurityProtocol : ISecurityProtocol
    {
        public const SecurityProtocolType Tls12 = SecurityProtocolType.Tls12;
        public const SecurityProtocolType Tls11 = SecurityProtocolType.Tls11;
        public const SecurityProtocolType Tls = SecurityProtocolType.Tls;

        /// <summary>
        /// The combination the client tries first; setting it throws NotSupportedException where a
        /// version is unavailable.
        /// </summary>
        public const SecurityProtocolType AllTlsVersions = Tls | Tls11 | Tls12;

        public static readonly List<SecurityProtocolType> AllTlsVersionsAsList = new List<SecurityProtocolType>
        {
            SecurityProtocolType.Tls,
            SecurityProtocolType.Tls11,
            SecurityProtocolType.Tls12
        };
        
        public virtual SecurityProtocolType Types
        {
            get => ServicePointManager.SecurityProtocol;
            set => ServicePointManager.SecurityProtocol = value;
        }

        /// <summary>
        /// True only when every bit of target is set in the current value.
        /// </summary>
        public bool Contains(SecurityProtocolType target) { return (this.Types & target) == target; }
    }
}
