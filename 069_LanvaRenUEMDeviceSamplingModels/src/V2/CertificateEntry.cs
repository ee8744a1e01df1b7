/*
 * Holds one certificate's Data string and its ID, which is read and written in JSON through
 * NumberConverter<long>.
 */
using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class CertificateEntry
    {
        public string Data { get; set; }

        [JsonConverter(typeof(NumberConverter<long>))]
        public long ID { get; set; }
    }
}
