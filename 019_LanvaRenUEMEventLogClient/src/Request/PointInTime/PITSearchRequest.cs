/*
 * Generic point-in-time search body; Query and PitId carry System.Text.Json names while
 * SearchAfter carries a Newtonsoft name, so the snake_case names emitted depend on the serializer.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.EventLog.Client.Request.PointInTime;

public class PitSearchRequest<T>
{
    [JsonPropertyName("query")]
    public T Query { get; set; }

    [JsonPropertyName("pit_id")]
    public string PitId { get; set; }

    [Newtonsoft.Json.JsonProperty("search_after")]
    public IList<object> SearchAfter { get; set; }
}
