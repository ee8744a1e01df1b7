/*
 * Serializable holder for a payload's descriptive fields. Only PayloadVersion has a custom JSON
 * converter. The rest are strings with no checks, so any of them may be null.
 */
using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class PayloadContent
    {
        public string PayloadType { get; set; }

        [JsonConverter(typeof(NumberConverter<int>))]
        public int PayloadVersion { get; set; }
        public string PayloadIdentifier { get; set; }
        public string PayloadUUID { get; set; }
        public string PayloadDisplayName { get; set; }
        public string PayloadDescription { get; set; }
        public string PayloadOrganization { get; set; }
    }
}
