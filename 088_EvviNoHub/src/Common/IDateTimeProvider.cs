/*
 * Abstracts the clock, giving local, UTC and offset-aware current times.
 */
using System;

namespace EvviNo.Hub.Common
{
    public interface IDateTimeProvider
    {
        DateTime Now { get; }

        DateTime UtcNow { get; }

        DateTimeOffset NowOffset { get; }
    }
}
