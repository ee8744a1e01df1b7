/*
 * Battery charge modes, written to XML as digit strings and to JSON by member name. Members take
 * the default numbers 0 to 5, so each XML digit equals the numeric value, for example
 * ExpressCharge is 2 and "2".
 */
using System;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [JsonConverter(typeof(JsonStringEnumConverter<BatteryChargeConfiguration>))]
    public enum BatteryChargeConfiguration
    {
        [XmlEnum("0")]
        Disabled,
        [XmlEnum("1")]
        StandardCharge,
        [XmlEnum("2")]
        ExpressCharge,
        [XmlEnum("3")]
        AcUse,
        [XmlEnum("4")]
        AutoCharge,
        [XmlEnum("5")]
        CustomCharge
    }
}
