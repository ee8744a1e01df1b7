using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [DataContract(Name = "ResourceTypeActionStatusUpdateCriteriaV2Model")]
    public class ResourceTypeActionStatusUpdateCriteriaV2Model : System.IEquatable<ResourceTypeActionStatusUpdateCriteriaV2Model>, IValidatableObject
    {
        /// <summary>
        /// Defines ResourceType
        /// </summary>
        [DataMember(Name = "resource_type", IsRequired = true, EmitDefaultValue = false)]
        public ResourceTypeV2 ResourceType { get; set; }

        /// <summary>
        /// Defines CurrentStatus
        /// </summary>
        [DataMember(Name = "current_status", IsRequired = true, EmitDefaultValue = false)]
        public ActionStatusV2 CurrentStatus { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTypeActionStatusUpdateCriteriaV2Model" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected ResourceTypeActionStatusUpdateCriteriaV2Model() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTypeActionStatusUpdateCriteriaV2Model" /> class.
        /// </summary>
        /// <param name="resourceType"> (required).</param>
        /// <param name="currentStatus"> (required).</param>
        public ResourceTypeActionStatusUpdateCriteriaV2Model(ResourceTypeV2 resourceType = default(ResourceTypeV2), ActionStatusV2 currentStatus = default(ActionStatusV2))
        {
            this.ResourceType = resourceType;
            this.CurrentStatus = currentStatus;
        }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ResourceTypeActionStatusUpdateCriteriaV2Model {\n");
            sb.Append("  ResourceType: ").Append(ResourceType).Append("\n");
            sb.Append("  CurrentStatus: ").Append(CurrentStatus).Append("\n");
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
            return this.Equals(input as ResourceTypeActionStatusUpdateCriteriaV2Model);
        }

        /// <summary>
        /// Returns true if ResourceTypeActionStatusUpdateCriteriaV2Model instances are equal
        /// </summary>
        /// <param name="input">Instance of ResourceTypeActionStatusUpdateCriteriaV2Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ResourceTypeActionStatusUpdateCriteriaV2Model input)
        {
            if (input == null)
                return false;

            return
                (
                    this.ResourceType == input.ResourceType ||
                    (this.ResourceType.Equals(input.ResourceType))
                ) &&
                (
                    this.CurrentStatus == input.CurrentStatus ||
                    (this.CurrentStatus.Equals(input.CurrentStatus))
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
                hashCode = hashCode * 59 + this.ResourceType.GetHashCode();
                hashCode = hashCode * 59 + this.CurrentStatus.GetHashCode();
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
