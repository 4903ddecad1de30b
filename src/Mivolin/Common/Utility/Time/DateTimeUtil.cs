/*
 * Current UTC time as whole seconds since the Unix epoch; the int cast drops any fraction.
 */
using System;

namespace Mivolin.Common.Utility.Time
{
    public class DateTimeUtil
    {
        public static int SecondsSinceUnixEpoch
        {
            get
            {
                return (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            }
        }
    }
}
