using System;

namespace LanvaRen.UEM.Messaging {
    /// <summary>
    /// Includes required properties of the message.
    /// </summary>
    public interface IMessageBase {
        /// <summary>
        /// Unique identifier for this message. This should not change when the message is reprocessed  e.g. if
        /// to different RTIs.
        /// </summary>
        Guid CorrelationId { get; }

        /// <summary>
        /// Unique identifier for this message. This could be different to the correlation id if the message
        /// is reprocessed on different RTIs.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Timestamp for when the message was created.
        /// </summary>
        DateTimeOffset Timestamp { get; }
    }
}
