using System.Collections.Generic;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Represents a consumer-side header filter to filter out unwanted messages.
    /// </summary>
    public interface IMessageHeaderFilter
    {
        /// <summary>
        /// Determines whether the <paramref name="headers"/> contains the matching headers.
        /// </summary>
        /// <param name="headers">The collection of header.</param>
        /// <returns><c>true</c> if it contains matching headers; otherwise <c>false</c>.</returns>
        bool MatchHeaders(IEnumerable<KeyValuePair<string, object>> headers);
    }
}
