/*
 * Arguments for a connect request; each property serializes under a JSON key spelled like its own
 * name, with DeviceOwnership written as a number.
 */
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Json
{
    public class ConnectArguments
    {
        [JsonProperty("DeviceOwnership")]
        public int DeviceOwnership { get; set; }
        [JsonProperty("TraceCorrelationId")]
        public string TraceCorrelationId { get; set; }
        [JsonProperty("TraceSource")]
        public string TraceSource { get; set; }
    }
}
