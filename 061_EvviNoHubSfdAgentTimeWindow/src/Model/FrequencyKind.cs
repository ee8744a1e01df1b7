/*
 * Recurrence frequencies, read and written as case-insensitive strings through
 * FrequencyKindConverter.
 */
using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    [JsonConverter(typeof(FrequencyKindConverter))]
    public enum FrequencyKind
    {
        DAILY = 1,
        WEEKLY = 2,
    }
}
