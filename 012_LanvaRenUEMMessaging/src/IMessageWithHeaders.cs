using System.Collections.Generic;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// This interface was originally intended to provide the support of message
    /// header in addition to message payload.  However, it does NOT support rehydrating
    /// messages with the new data model.
    /// </summary>
    public interface IMessageWithHeaders : IMessage
    {
        /// <summary>
        /// Get message headers from the message object.
        /// </summary>
        /// <returns>The collection of headers.</returns>
        IEnumerable<KeyValuePair<string, object>> GetHeaders();

        /// <summary>
        /// Set message headers for the message object.
        /// </summary>
        /// <param name="headers">The collection of headers.</param>
        void SetHeaders(IEnumerable<KeyValuePair<string, object>> headers);
    }
}
