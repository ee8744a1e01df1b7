/*
 * Tracks one awaited response for a client: the event starts unsignalled, and CreatedTime is fixed
 * in UTC when the record is built.
 */
using System;
using System.Threading;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
    internal class ResponseRecord
    {
        public ManualResetEvent ResponseEvent { get; } = new ManualResetEvent(false);
        public string           ClientId      { get; set; }

        public HubResponse Response { get; set; }

        public DateTime CreatedTime { get; } = DateTime.UtcNow;

        public DateTime ResponseTime { get; set; }
    }
}
