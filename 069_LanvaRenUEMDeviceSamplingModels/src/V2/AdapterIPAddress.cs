/*
 * Records one adapter address, with its mask and context; the IPAddress setter normalises its
 * input to dotted-quad form.
 */
using LanvaRen.UEM.Extensions.Json;
using System;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class AdapterIPAddress
    {
        private string ipAddress;

        public string IPAddress
        {
            get => ipAddress;
            set
            {
                value.TryGetDottedQuadNotation(out string dottedQuadIpString);
                ipAddress = dottedQuadIpString;
            }
        }

        public string IPMask { get; set; }

        [JsonConverter(typeof(NumberConverter<uint?>))]
        public uint? Context { get; set; }
    }
}
