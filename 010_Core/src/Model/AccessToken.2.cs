using System.Runtime.Serialization;

namespace Core.Model
{
    /// <summary>
    /// Null token is left out when serialized.
    /// </summary>
    [DataContract]
    public sealed class AccessToken
    {
        [DataMember(Name = "Token", EmitDefaultValue = false)]
        public string Token { get; set; }
    }
}
