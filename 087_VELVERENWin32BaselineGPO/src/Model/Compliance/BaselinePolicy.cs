/*
 * JSON entry pairing a policy UUID with an error code that may be null.
 */
using Newtonsoft.Json;
using System;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class BaselinePolicy
    {
        [JsonProperty("uuid")]
        public Guid Uuid { get; set; }

        [JsonProperty("errorCode")]
        public int? ErrorCode { get; set; }
    }
}
