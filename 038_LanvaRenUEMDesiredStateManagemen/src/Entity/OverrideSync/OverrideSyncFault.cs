/*
 * Reports one override that failed during a sync: its id, the operation attempted and a message,
 * each bound to a snake_case JSON name.
 */
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Extensions;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync
{
    public class OverrideSyncFault
    {
        [JsonPropertyName("override_id")]
        [JsonConverter(typeof(NumberConverter<long>))]
        public long OverrideId { get; set; }

        [JsonPropertyName("operation")]
        public OverrideSyncOperation Operation { get; set; }

        [JsonPropertyName("message")]
        public string Message { get; set; }
    }
}
