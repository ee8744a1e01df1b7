/*
 * Chooses whether window times follow the machine's local clock or UTC.
 */
using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    [JsonConverter(typeof(TimezoneKindConverter))]
    public enum TimezoneKind
    {
        LOCAL = 1,
        UTC = 2,
    }
}
