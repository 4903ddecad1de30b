/*
 * Exception types that carry an Error, so a catch block can read the structured failure back
 * through the Error property; the configuration subclass always carries one fixed message.
 */
using System;

namespace Mivolin.Integ.Domain
{
    public class MivolinException : Exception
    {
        private readonly Error _error;
        protected string _message;

        /// <summary>
        /// Uses Exception's parameterless constructor, so Message is the framework's default text
        /// and the error text is only reachable through Error.
        /// </summary>
        public MivolinException(Error error)
        {
            _error = error;
        }

        public Error Error
        {
            get
            {
                return _error;
            }
        }

    }

    public class MivolinConfigurationNotSetException : MivolinException
    {
        /// <summary>
        /// Raised when the server URL, MID or TID is missing; see FullMivolinIntegrationServerUrl.
        /// </summary>
        public MivolinConfigurationNotSetException() : base(new Error("The MID, TID and Terminal Key are not configured. Please run the Configuration process.")) { }
    }


}
