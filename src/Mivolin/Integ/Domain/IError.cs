/*
 * Defines error severity levels, which are 0 to 3 in declaration order, and a COM-visible
 * IDispatch error contract. The contract exposes a message, whether a transaction started and that
 * transaction's ID.
 */
using System;
using System.Runtime.InteropServices;

namespace Mivolin.Integ.Domain
{
    public enum ErrorSeverity
    {
        Fatal, Warning, AskRetry, Retry
    }

    [ComVisible(true)]
    [Guid("20F0A9F8-22DA-4644-B4C0-3D95FFF8B10B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IError
    {
        String GetErrorMessage();

        Boolean IsTransactionStarted();

        String GetTransactionID();
    }
}
