/*
 * A name and priority pair read with System.Text.Json; a missing priority stays at
 * double.MaxValue.
 */
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class ActionPriority
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }
        
        [JsonPropertyName("priority")]
        public double Priority { get; set; } = double.MaxValue;
    }

}
