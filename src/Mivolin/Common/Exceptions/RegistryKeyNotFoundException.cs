using System;

namespace Mivolin.Common.Exceptions
{
    /// <summary>
    /// Raised when a registry key or value that must be present is missing.
    /// </summary>
    public class RegistryKeyNotFoundException : Exception
    {
        public RegistryKeyNotFoundException(string message) : base(message)
        {
        }
    }
}
