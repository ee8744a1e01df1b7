/*
 * Maps an error body with title, status, activity_id and code through Newtonsoft.Json. Status is
 * read into HttpStatusCode, so a numeric 404 becomes NotFound.
 */
using System.Net;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceSampling
{
    public class SamplingFaultResponse
    {
        [JsonProperty( "title" )]
        public string Title { get; set; }
        [JsonProperty( "status" )]
        public HttpStatusCode Status { get; set; }
        [JsonProperty( "activity_id" )]
        public string ActivityId { get; set; }
        [JsonProperty( "code" )]
        public int Code { get; set; }
    }
}
