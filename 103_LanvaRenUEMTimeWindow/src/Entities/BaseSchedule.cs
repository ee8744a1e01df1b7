/*
 * Schedule model shared by every frequency. JSON deserialization picks the concrete subtype from
 * the "frequency_type" value: ONCE, DAILY and WEEKLY map to their subclasses, and no subtype is
 * registered for UNKNOWN or MONTHLY. StartDate defaults to the moment the object is built. A null
 * EndDate leaves the schedule open-ended, and the evaluator then uses the evaluation time in its
 * place.
 */
using JsonSubTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.TimeWindow.Entities;

[DataContract]
[JsonConverter(typeof(JsonSubtypes), "frequency_type")]
[JsonSubtypes.KnownSubType(typeof(OnceSchedule), FrequencyType.Once)]
[JsonSubtypes.KnownSubType(typeof(DailySchedule), FrequencyType.Daily)]
[JsonSubtypes.KnownSubType(typeof(WeeklySchedule), FrequencyType.Weekly)]
public class BaseSchedule
{
    // Required by Unit Test
    [ExcludeFromCodeCoverage]
    public BaseSchedule() : this(FrequencyType.Unknown)
    {
    }

    // Set default date
    [DataMember(Name = "start_date")]
    [JsonConverter(typeof(IsoDateTimeConverter))]
    public DateTime StartDate { get; set; } = DateTime.Now;

    /// <summary>
    /// Each subclass passes its own fixed frequency here. The schedule evaluator only accepts a
    /// schedule whose FrequencyType matches its runtime type.
    /// </summary>
    public BaseSchedule(FrequencyType frequencyType)
    {
        FrequencyType = frequencyType;
    }

    [DataMember(Name = "name")]
    public string? Name { get; set; }

    [DataMember(Name = "frequency_type")]
    public FrequencyType FrequencyType { get; set; }

    [DataMember(Name = "end_date")]
    [JsonConverter(typeof(IsoDateTimeConverter))]
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// StartTime and EndTime are read later as 24-hour "HH:mm:ss" strings, and null counts as
    /// 00:00:00.
    /// </summary>
    [DataMember(Name = "start_time")]
    public string? StartTime { get; set; }

    [DataMember(Name = "end_time")]
    public string? EndTime { get; set; }
}
