/*
 * Weekly schedule. FrequencyInterval lists the days it applies on, each written as its EnumMember
 * string. An empty list matches no day at all.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.TimeWindow.Entities;

public class WeeklySchedule : BaseSchedule
{
    public WeeklySchedule() : base(FrequencyType.Weekly)
    {
    }
        
    [DataMember(Name = "frequency_interval")]
    [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
    public  ICollection<DayOfWeek> FrequencyInterval { get; set; } = new List<DayOfWeek>();
}
