using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [DataContract(Name = "ResourceTypeActionStatusUpdateV2Model")]
    public class ResourceTypeActionStatusUpdateV2Model : System.IEquatable<ResourceTypeActionStatusUpdateV2Model>, IValidatableObject
    {
        /// <summary>
        /// Defines DesiredStatus
        /// </summary>
        [DataMember(Name = "desired_status", IsRequired = true, EmitDefaultValue = false)]
        public ActionStatusV2 DesiredStatus { get; set; }

        /// <summary>
        /// Defines StatusReason
        /// </summary>
        [DataMember(Name = "status_reason", IsRequired = true, EmitDefaultValue = false)]
        public ActionStatusReasonV2 StatusReason { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTypeActionStatusUpdateV2Model" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected ResourceTypeActionStatusUpdateV2Model() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTypeActionStatusUpdateV2Model" /> class.
        /// </summary>
        /// <param name="bulkUpdateCriteria">bulkUpdateCriteria (required).</param>
        /// <param name="desiredStatus"> (required).</param>
        /// <param name="statusReason"> (required).</param>
        /// <param name="statusReasonDescription">statusReasonDescription.</param>
        public ResourceTypeActionStatusUpdateV2Model(ResourceTypeActionStatusUpdateCriteriaV2Model bulkUpdateCriteria = default(ResourceTypeActionStatusUpdateCriteriaV2Model), ActionStatusV2 desiredStatus = default(ActionStatusV2), ActionStatusReasonV2 statusReason = default(ActionStatusReasonV2), string statusReasonDescription = default(string))
        {
            // to ensure "bulkUpdateCriteria" is required (not null)
            if (bulkUpdateCriteria == null) {
                throw new ArgumentNullException("bulkUpdateCriteria is a required property for ResourceTypeActionStatusUpdateV2Model and cannot be null");
            }
            else
            {
                this.BulkUpdateCriteria = bulkUpdateCriteria;
            }
            this.DesiredStatus = desiredStatus;
            this.StatusReason = statusReason;
            this.StatusReasonDescription = statusReasonDescription;
        }

        /// <summary>
        /// Gets or Sets BulkUpdateCriteria
        /// </summary>
        [DataMember(Name = "bulk_update_criteria", IsRequired = true, EmitDefaultValue = false)]
        public ResourceTypeActionStatusUpdateCriteriaV2Model BulkUpdateCriteria { get; set; }

        /// <summary>
        /// Gets or Sets StatusReasonDescription
        /// </summary>
        [DataMember(Name = "status_reason_description", EmitDefaultValue = false)]
        public string StatusReasonDescription { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ResourceTypeActionStatusUpdateV2Model {\n");
            sb.Append("  BulkUpdateCriteria: ").Append(BulkUpdateCriteria).Append("\n");
            sb.Append("  DesiredStatus: ").Append(DesiredStatus).Append("\n");
            sb.Append("  StatusReason: ").Append(StatusReason).Append("\n");
            sb.Append("  StatusReasonDescription: ").Append(StatusReasonDescription).Append("\n");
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
            return this.Equals(input as ResourceTypeActionStatusUpdateV2Model);
        }

        /// <summary>
        /// Returns true if ResourceTypeActionStatusUpdateV2Model instances are equal
        /// </summary>
        /// <param name="input">Instance of ResourceTypeActionStatusUpdateV2Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ResourceTypeActionStatusUpdateV2Model input)
        {
            if (input == null)
                return false;

            return
                (
                    this.BulkUpdateCriteria == input.BulkUpdateCriteria ||
                    (this.BulkUpdateCriteria != null &&
                    this.BulkUpdateCriteria.Equals(input.BulkUpdateCriteria))
                ) &&
                (
                    this.DesiredStatus == input.DesiredStatus ||
                    (this.DesiredStatus.Equals(input.DesiredStatus))
                ) &&
                (
                    this.StatusReason == input.StatusReason ||
                    (this.StatusReason.Equals(input.StatusReason))
                ) &&
                (
                    this.StatusReasonDescription == input.StatusReasonDescription ||
                    (this.StatusReasonDescription != null &&
                    this.StatusReasonDescription.Equals(input.StatusReasonDescription))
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
                if (this.BulkUpdateCriteria != null)
                    hashCode = hashCode * 59 + this.BulkUpdateCriteria.GetHashCode();
                hashCode = hashCode * 59 + this.DesiredStatus.GetHashCode();
                hashCode = hashCode * 59 + this.StatusReason.GetHashCode();
                if (this.StatusReasonDescription != null)
                    hashCode = hashCode * 59 + this.StatusReasonDescription.GetHashCode();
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
            // StatusReasonDescription (string) maxLength
            if(this.StatusReasonDescription != null && this.StatusReasonDescription.Length > 2048)
            {
                yield return new System.ComponentModel.DataAnnotations.ValidationResult("Invalid value for StatusReasonDescription, length must be less than 2048.", new [] { "StatusReasonDescription" });
            }
        }
    }
}
