/*
 * BIOS password handling modes, written to XML as "1" and "2". The members have no explicit
 * numbers, so Managed is 0 and Manual is 1, one below their XML text.
 */
using System;
using System.Xml.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public enum BiosPasswordSetting
    {
        [XmlEnum("1")]
        Managed,
        [XmlEnum("2")]
        Manual
    }
}
