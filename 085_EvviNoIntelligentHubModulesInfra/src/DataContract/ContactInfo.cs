/*
 * Support contact details from JSON; the email and phone number are kept as plain strings without
 * validation.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class ContactInfo
    {
        [JsonProperty("supportEmail")]
        public string SupportEmail { get; set; }

        [JsonProperty("supportPhoneNumber")]
        public string SupportPhoneNumber { get; set; }
    }
}
