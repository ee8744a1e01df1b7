/*
 * Bundles a client record with a name, location and hub data content for one trace event.
 */
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
    internal class TraceEventWrapper
    {
        public ClientRecord Client { get; set; }
        public string       Name   { get; set; }
        public string       Location { get; set; }

        public HubData      Content { get; set; }
    }
}
