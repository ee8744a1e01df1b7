/*
 * Pairs a one-time token with the time its pending connection was created.
 */
using System;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
    internal class PendingConnectionRecord
    {
        public string OneTimeToken { get; set; }
        public DateTime Created { get; set; }
    }
}
