/*
 * Carries the outcome of validating a batch of resources: counts for all, accepted and failed
 * items, plus arrays of faults and accepted ResourceValidationResponse entries. The class does not
 * check that the counts match the array lengths.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ResourceValidation
{
    public class ResourceValidationMultiStatusResponse
    {
        [JsonProperty("total_count")]
        public int TotalCount { get; set; }

        [JsonProperty("accepted_count")]
        public int AcceptedCount { get; set; }

        [JsonProperty("failed_count")]
        public int FailedCount { get; set; }

        [JsonProperty("faults")]
        public ResourceValidationFault[] Faults { get; set; }

        [JsonProperty("accepted_resources")]
        public ResourceValidationResponse[] AcceptedResources { get; set; }
    }
}
