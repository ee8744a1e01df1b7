using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.EntitlementService.APIClient.Model
{ 
    /// <summary>
    /// ResourceRequestV1Model
    /// </summary>
    [DataContract(Name = "ResourceRequestV1Model")]
    public class ResourceRequestV1Model : IEquatable<ResourceRequestV1Model>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceRequestV1Model" /> class.
        /// </summary>
        /// <param name="resourceUuid">Unique identifier for a resource that was requested as the primary entity of interest..</param>
        /// <param name="resourceType">Type of resource that uuid represents..</param>
        public ResourceRequestV1Model(Guid resourceUuid = default(Guid), string resourceType = default(string))
        {
            this.ResourceUuid = resourceUuid;
            this.ResourceType = resourceType;
        }
        
        /// <summary>
        /// Unique identifier for a resource that was requested as the primary entity of interest.
        /// </summary>
        /// <value>Unique identifier for a resource that was requested as the primary entity of interest.</value>
        [DataMember(Name = "resource_uuid", EmitDefaultValue = false)]
        public Guid ResourceUuid { get; set; }

        /// <summary>
        /// Type of resource that uuid represents.
        /// </summary>
        /// <value>Type of resource that uuid represents.</value>
        [DataMember(Name = "resource_type", EmitDefaultValue = true)]
        public string ResourceType { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ResourceRequestV1Model {\n");
            sb.Append("  ResourceUuid: ").Append(ResourceUuid).Append("\n");
            sb.Append("  ResourceType: ").Append(ResourceType).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            return this.Equals(input as ResourceRequestV1Model);
        }

        /// <summary>
        /// Returns true if ResourceRequestV1Model instances are equal
        /// </summary>
        /// <param name="input">Instance of ResourceRequestV1Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ResourceRequestV1Model input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.ResourceUuid == input.ResourceUuid ||
                    (this.ResourceUuid != null &&
                    this.ResourceUuid.Equals(input.ResourceUuid))
                ) && 
                (
                    this.ResourceType == input.ResourceType ||
                    (this.ResourceType != null &&
                    this.ResourceType.Equals(input.ResourceType))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hashCode = 41;
                hashCode = (hashCode * 59) + this.ResourceUuid.GetHashCode();
                if (this.ResourceType != null)
                    hashCode = (hashCode * 59) + this.ResourceType.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            yield break;
        }
    }

}
