/*
 * Firmware boot modes, written to XML as digits and to JSON by name. Numbers and XML text agree,
 * and default(BootMode) is 0, which has no member.
 */
using System;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [JsonConverter(typeof(JsonStringEnumConverter<BootMode>))]
    public enum BootMode
    {
        [XmlEnum("1")]
        Bios = 1,
        [XmlEnum("2")]
        Uefi = 2
    }
}
