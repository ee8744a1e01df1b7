using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// The suite token a one time access token was exchanged for.
    /// </summary>
    public class SuiteTokenResponse
    {
        [JsonProperty(PropertyName = "suiteToken")]
        public string SuiteToken { get; set; }
    }
}
