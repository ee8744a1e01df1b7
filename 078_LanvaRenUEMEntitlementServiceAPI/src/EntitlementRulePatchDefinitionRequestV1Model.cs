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
    /// EntitlementRulePatchDefinitionRequestV1Model
    /// </summary>
    [DataContract(Name = "EntitlementRulePatchDefinitionRequestV1Model")]
    public class EntitlementRulePatchDefinitionRequestV1Model : IEquatable<EntitlementRulePatchDefinitionRequestV1Model>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementRulePatchDefinitionRequestV1Model" /> class.
        /// </summary>
        /// <param name="resource">resource.</param>
        /// <param name="conflictResolution">conflictResolution.</param>
        /// <param name="assignmentStatus">assignmentStatus.</param>
        public EntitlementRulePatchDefinitionRequestV1Model(ResourceV1PatchModel resource = default(ResourceV1PatchModel), ConflictResolutionV1PatchModel conflictResolution = default(ConflictResolutionV1PatchModel), string assignmentStatus = default(string))
        {
            this.Resource = resource;
            this.ConflictResolution = conflictResolution;
            this.AssignmentStatus = assignmentStatus;
        }
        
        /// <summary>
        /// Gets or Sets Resource
        /// </summary>
        [DataMember(Name = "resource", EmitDefaultValue = false)]
        public ResourceV1PatchModel Resource { get; set; }

        /// <summary>
        /// Gets or Sets ConflictResolution
        /// </summary>
        [DataMember(Name = "conflict_resolution", EmitDefaultValue = false)]
        public ConflictResolutionV1PatchModel ConflictResolution { get; set; }

        /// <summary>
        /// Determines how the entitlement status is determined; either by evaluation or explicit assignment.
        /// </summary>
        /// <value>Determines how the entitlement status is determined; either by evaluation or explicit assignment.</value>
        [DataMember(Name = "assignment_status", EmitDefaultValue = true)]
        public string AssignmentStatus { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class EntitlementRulePatchDefinitionRequestV1Model {\n");
            sb.Append("  Resource: ").Append(Resource).Append("\n");
            sb.Append("  ConflictResolution: ").Append(ConflictResolution).Append("\n");
            sb.Append("  AssignmentStatus: ").Append(AssignmentStatus).Append("\n");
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
            return this.Equals(input as EntitlementRulePatchDefinitionRequestV1Model);
        }

        /// <summary>
        /// Returns true if EntitlementRulePatchDefinitionRequestV1Model instances are equal
        /// </summary>
        /// <param name="input">Instance of EntitlementRulePatchDefinitionRequestV1Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(EntitlementRulePatchDefinitionRequestV1Model input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.Resource == input.Resource ||
                    (this.Resource != null &&
                    this.Resource.Equals(input.Resource))
                ) && 
                (
                    this.ConflictResolution == input.ConflictResolution ||
                    (this.ConflictResolution != null &&
                    this.ConflictResolution.Equals(input.ConflictResolution))
                ) && 
                (
                    this.AssignmentStatus == input.AssignmentStatus ||
                    (this.AssignmentStatus != null &&
                    this.AssignmentStatus.Equals(input.AssignmentStatus))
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
                if (this.Resource != null)
                    hashCode = (hashCode * 59) + this.Resource.GetHashCode();
                if (this.ConflictResolution != null)
                    hashCode = (hashCode * 59) + this.ConflictResolution.GetHashCode();
                if (this.AssignmentStatus != null)
                    hashCode = (hashCode * 59) + this.AssignmentStatus.GetHashCode();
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
