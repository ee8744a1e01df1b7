using System;
using System.Runtime.Serialization;

namespace Core.Model
{
    /// <summary>
    /// Stored token with the time it was last modified. Null token is left out when serialized.
    /// </summary>
    [DataContract]
    public sealed class AccessToken
    {
        public int Id { get; set; }

        [DataMember(Name = "Token", EmitDefaultValue = false)]
        public string Token { get; set; }

        public DateTime LastModifiedOn { get; set; }
    }
}
