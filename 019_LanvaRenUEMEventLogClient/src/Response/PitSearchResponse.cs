/*
 * One point-in-time page: Result, the next PitId and SearchAfter cursor, and IsComplete. Retry is
 * JsonIgnore, so only code sets it, and ReportsContext.UpdateWithResponse reads it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LanvaRen.UEM.EventLog.Client.Response;

public class PitSearchResponse<T>
{
    [JsonProperty("result")]
    public T Result { get; set; }

    [JsonProperty("pit_id")]
    public string PitId { get; set; }

    [JsonProperty("search_after")]
    public IReadOnlyCollection<object> SearchAfter { get; set; }

    [JsonProperty("is_complete")]
    public bool IsComplete { get; set; }

    [JsonIgnore]
    public bool Retry { get; set; }
}
