using System;

namespace ELNERA.BaseUnity
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Drops the fraction of a second, so dates written to and read from text compare equal.
        /// </summary>
        public static DateTime TruncateMilliseconds(this DateTime date)
        {
            return new DateTime(date.Ticks - date.Ticks % TimeSpan.TicksPerSecond, date.Kind);
        }
    }
}
