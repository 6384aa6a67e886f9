/*
 * Samples the current UTC time, stores it in the caller's now variable, and returns it as
 * milliseconds since the Unix epoch, setting exit to 1.
 */
using System;

namespace FenleNex.Win.SharedDependencies.Utilities.DateTime
{
    public static partial class DateTimeHelper
    {
        private static nint[] m_StaticData;

        static DateTimeHelper() => InitializeStaticData();

        private static long ReturnUnixTimeMilliseconds(ref int next, ref int exit, ref int jump, ref DateTimeOffset now)
        {
            now = System.DateTimeOffset.UtcNow;
            var Result = now.ToUnixTimeMilliseconds();
            exit = 1;
            return Result;
        }
    }
}
