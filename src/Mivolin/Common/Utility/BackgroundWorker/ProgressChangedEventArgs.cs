/*
 * Immutable event data reporting how far background work has got, plus an optional caller object.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivolin.Common.Utility.BackgroundWorker
{
    [ExcludeFromCodeCoverage]
    public class ProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// This is a copy of
        /// http://msdn.microsoft.com/en-us/library/system.componentmodel.progresschangedeventargs_members.aspx
        /// for compact framework.
        /// </summary>
        
        private readonly int mProgressPercent;
        private readonly object mUserState;

        /// <summary>
        /// The percentage is stored as given, with no range check, so a value such as 150 or -1
        /// passes through unchanged.
        /// </summary>
        public ProgressChangedEventArgs(int aProgressPercent, object aUserState)
        {
            mProgressPercent = aProgressPercent;
            mUserState = aUserState;
        }

        public int ProgressPercentage
        {
            get { return mProgressPercent; }
        }

        /// <summary>
        /// May be any object or null, and is returned untouched.
        /// </summary>
        public object UserState
        {
            get { return mUserState; }
        }
    }
}
