/*
 * Forwards IDateTimeProvider to the system clock; each property reads the current time anew on
 * every access.
 */
using System;

namespace EvviNo.Hub.Common
{
    public class DateTimeProvider : IDateTimeProvider
    {
        public DateTime Now => DateTime.Now;

        public DateTime UtcNow => DateTime.UtcNow;

        public DateTimeOffset NowOffset => DateTimeOffset.Now;
    }
}
