/*
 * Defines Newtonsoft.Json shapes for app options, schedules, recurrence rules and time windows,
 * and serializes an AppPolicy through one shared settings object. That object drops null values,
 * keeps date-like strings as strings when reading, and routes Operation values through
 * OperationConverter, which knows only "install".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Xml.Serialization;

namespace LanvaRen.UEM.SyncML.Generator.Xsd
{
    public class KeepAppOptions
    {
        /// <summary>
        /// Required.Always means Newtonsoft throws when app_id is missing or null, whether reading
        /// or writing.
        /// </summary>
        [JsonProperty("app_id")]
        [JsonRequired]
        public string AppId { get; set; }

        /// <summary>
        /// A null value omits the key, while false is still written.
        /// </summary>
        [JsonProperty("keep_app_on_unassignment", NullValueHandling = NullValueHandling.Ignore)]
        public bool? KeepAppOnUnassignment { get; set; }

        [JsonProperty("keep_app_on_enterprise_wipe", NullValueHandling = NullValueHandling.Ignore)]
        public bool? KeepAppOnEnterpriseWipe { get; set; }
    }

    public class SchedulePolicy
    {
        [JsonProperty("actions")]
        public Action[] Actions { get; set; }

        /// <summary>
        /// There is no per-property null rule here, but Converter.Settings ignores nulls, so ToJson
        /// still omits a null start_date.
        /// </summary>
        [JsonProperty("start_date")]
        public string StartDate { get; set; }

        [JsonProperty("end_date", NullValueHandling = NullValueHandling.Ignore)]
        public string EndDate { get; set; }

        [JsonProperty("time_zone", NullValueHandling = NullValueHandling.Ignore)]
        public TimeZone TimeZone { get; set; }

        [JsonProperty("recurrence", NullValueHandling = NullValueHandling.Ignore)]
        public Recurrence Recurrence { get; set; }

        [JsonProperty("time_windows", NullValueHandling = NullValueHandling.Ignore)]
        public TimeWindow[] TimeWindows { get; set; }
    }

    public class Recurrence
    {
        [JsonProperty("frequency", NullValueHandling = NullValueHandling.Ignore)]
        [JsonRequired]
        public Frequency Frequency { get; set; }

        /// <summary>
        /// This value is not nullable, so the null rule never applies; an unset value is written as
        /// "interval": 0.
        /// </summary>
        [JsonProperty("interval", NullValueHandling = NullValueHandling.Ignore)]
        public int Interval { get; set; }

        [JsonProperty("by_day", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(LanvaRen.UEM.SyncML.Generator.Util.EnumUtil.EnumArrayConverter<DayOfWeek>))]
        public DayOfWeek[] ByDay { get; set; }
    }

    public class TimeWindow
    {
        [JsonProperty("start_time", NullValueHandling = NullValueHandling.Ignore)]
        [JsonRequired]
        public string StartTime { get; set; }

        /// <summary>
        /// As with interval, an unset duration is written as 0.
        /// </summary>
        [JsonProperty("duration_in_minutes", NullValueHandling = NullValueHandling.Ignore)]
        public int DurationInMinutes { get; set; }
    }

    public static class Serialize
    {
        public static string ToJson(this AppPolicy self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// MetadataPropertyHandling.Ignore reads $-prefixed properties as ordinary data, and the
        /// ISO converter treats DateTime values that have no zone as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                OperationConverter.Singleton,
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }

    internal class OperationConverter : JsonConverter
    {
        /// <summary>
        /// Covers both Operation and its nullable form.
        /// </summary>
        public override bool CanConvert(Type t) => t == typeof(Operation) || t == typeof(Operation?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            // Only the string "install" maps to a value; any other string, such as "uninstall",
            // throws.
            if (value == "install")
            {
                return Operation.Install;
            }
            throw new Exception("Cannot unmarshal type Operation");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            var value = (Operation)untypedValue;
            // Install is written as "install"; every other value throws, matching ReadJson.
            if (value == Operation.Install)
            {
                serializer.Serialize(writer, "install");
                return;
            }
            throw new Exception("Cannot marshal type Operation");
        }

        /// <summary>
        /// A single shared instance is registered in Converter.Settings, and the converter keeps no
        /// state.
        /// </summary>
        public static readonly OperationConverter Singleton = new OperationConverter();
    }
}
