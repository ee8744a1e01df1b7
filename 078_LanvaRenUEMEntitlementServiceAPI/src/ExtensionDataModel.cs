using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.EntitlementService.APIClient.Model
{
    /// <summary>
    /// Base of the nested models whose fields no code here reads: every JSON property is kept as
    /// sent in AdditionalProperties, so the object round-trips and compares by value.
    /// </summary>
    public abstract class ExtensionDataModel
    {
        /// <summary>
        /// Gets or Sets the JSON properties of the object
        /// </summary>
        [JsonExtensionData]
        public JObject AdditionalProperties { get; set; } = new JObject();

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            return "class " + GetType().Name + " " + AdditionalProperties.ToString(Formatting.None) + "\n";
        }

        /// <summary>
        /// Returns true if the other object is of the same model and holds the same properties
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            return input != null && input.GetType() == GetType() &&
                   JToken.DeepEquals(AdditionalProperties, ((ExtensionDataModel)input).AdditionalProperties);
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            return new JTokenEqualityComparer().GetHashCode(AdditionalProperties);
        }
    }
}
