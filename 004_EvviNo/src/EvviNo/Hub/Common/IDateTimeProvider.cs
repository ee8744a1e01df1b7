using System;

namespace EvviNo.Hub.Common
{
    /// <summary>
    /// Callers reading time through this interface can be given a substitute clock. Now is local
    /// time, and UtcNow should stay consistent with it.
    /// </summary>
    public interface IDateTimeProvider
    {
        /// <summary>
        ///     Gets the now.
        /// </summary>
        /// <value>
        ///     The now.
        /// </value>
        DateTime Now { get; }

        /// <summary>
        ///     Gets the now UTC.
        /// </summary>
        /// <value>
        ///     The now UTC.
        /// </value>
        DateTime UtcNow { get; }

        /// <summary>
        ///    Gets DateTimeOffset  object loaded with now info
        /// </summary>
        /// <value>
        ///     The NowOffset.
        /// </value>
        DateTimeOffset NowOffset { get; }
    }
}
