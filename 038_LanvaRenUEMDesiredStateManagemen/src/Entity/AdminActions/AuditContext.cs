/*
 * Records who performed an admin action, as an Actor, and its source, under the JSON names actor
 * and source.
 */
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions
{
    public class AuditContext
    {
        [JsonPropertyName( "actor" )]
        public Actor Actor { get; set; }
        [JsonPropertyName( "source" )]
        public string Source { get; set; }
    }
}
