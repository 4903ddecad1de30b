/*
 * Contract for calling a named method on a COM component identified by program ID, with an object
 * argument.
 */
namespace Mivolin.Common.Utility
{
    public interface ICOMCaller
    {
        void Call(string programID, string methodName, object obj);
    }
}
