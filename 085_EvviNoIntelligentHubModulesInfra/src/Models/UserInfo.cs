/*
 * A JSON shape for Newtonsoft.Json: each JsonProperty name sets the key that is read and written,
 * so renaming a C# property leaves the JSON unchanged, while editing a PropertyName string changes
 * which key is used.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    public class UserInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "userName")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "firstName")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "lastName")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "emailAddress")]
        public string EmailAddress { get; set; }

        [JsonProperty(PropertyName = "imageURL")]
        public string ImageUrl { get; set; }
    }
}
