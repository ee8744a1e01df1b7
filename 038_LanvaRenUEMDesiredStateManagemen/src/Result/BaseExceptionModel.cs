/*
 * A JSON-serializable error body: a numeric error code, a message that may be any object, and an
 * activity identifier, each under a camel-case property name.
 */
using System;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Result
{
    public class BaseExceptionModel
    {
        [JsonPropertyName("errorCode")]
        public int ErrorCode { get; set; }

        [JsonPropertyName("message")]
        public object Message { get; set; }

        [JsonPropertyName("activityId")]
        public Guid ActivityId { get; set; }
    }
}
