/*
 * Defines enums for action status, status filters, categories, event context keys and sort
 * columns. All except ActionStatus carry StringEnumConverter, so Json.NET writes them as their
 * names rather than as numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.EventLog.Client
{
    public enum ActionStatus
    {
        UNKNOWN = 0,
        INITIALIZED = 1,
        IN_PROGRESS = 2,
        FAILED = 3,
        BLOCKED = 4,
        PROCESSED = 5
    }

    /// <summary>
    /// The numbering differs from ActionStatus: PROCESSED is 5 there and 2 here, so casting a value
    /// between the two enums changes its meaning.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ActionStatusFilter
    {
        INITIALIZED = 0,
        IN_PROGRESS = 1,
        PROCESSED = 2,
        FAILED = 3,
        BLOCKED = 4
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Category
    {
        ACTIVE = 1,
        HISTORY = 2
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum EventContextKey
    {
        ACTION_UUID = 1,
        RESOURCE_UUID = 2
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum SortColumn
    {
        CREATED_ON = 1,
        CREATED_BY = 2,
        ACTION_NAME = 3,
        ACTION_DETAILS = 4,
        LAST_STATUS = 5
    }
}
