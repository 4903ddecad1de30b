/*
 * Immutable event data for the end of background work: its result, any exception, and whether the
 * work was cancelled.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivolin.Common.Utility.BackgroundWorker
{
    [ExcludeFromCodeCoverage]
    public class RunWorkerCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// This is a copy of
        /// http://msdn.microsoft.com/en-us/library/system.componentmodel.runworkercompletedeventargs.aspx
        /// for compact framework.
        /// </summary>
        
        private readonly bool mCancelled;
        private readonly Exception mError;
        private readonly object mResult;

        /// <summary>
        /// All three values are fixed here, and nothing checks that they agree, so a result, an
        /// error and a cancelled flag can coexist.
        /// </summary>
        public RunWorkerCompletedEventArgs(object aResult, Exception aError, bool aCancelled)
        {
            mResult = aResult;
            mError = aError;
            mCancelled = aCancelled;
        }

        public bool Cancelled
        {
            get { return mCancelled; }
        }

        public Exception Error
        {
            get { return mError; }
        }

        /// <summary>
        /// Returns the stored value even when Error is set or Cancelled is true.
        /// </summary>
        public object Result
        {
            get { return mResult; }
        }
    }
}
