using System.Collections.Generic;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Message payload with header.
    /// </summary>
    public interface INonTenantMessageWithHeaders : INonTenantMessage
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
