/*
 * Event data handed to a background work handler: the input argument, a result slot and, through
 * CancelEventArgs, a Cancel flag.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Mivolin.Common.Utility.BackgroundWorker
{
    [ExcludeFromCodeCoverage]
    public class DoWorkEventArgs : CancelEventArgs
    {
        /// <summary>
        /// This is a copy of
        /// http://msdn.microsoft.com/en-us/library/system.componentmodel.dowork.aspx
        /// for compact framework.
        /// </summary>

        private readonly object mArgument;
        private object mResult;

        /// <summary>
        /// The argument is fixed here and exposed read-only.
        /// </summary>
        public DoWorkEventArgs(object aArgument)
        {
            mArgument = aArgument;
        }

        public object Argument
        {
            get { return mArgument; }
        }

        /// <summary>
        /// The handler sets this; it starts as null.
        /// </summary>
        public object Result
        {
            set { mResult = value; }
            get { return mResult; }
        }
    }
}
